/*
 * Row shape for listing commission cycles on an admin screen. The DataAnnotations Display
 * attributes give each shown column its label.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionCycleViewAdmin
    {
        public long CommissionCycleId { get; set; }
        [Display(Name = "Name")]
        public string Name { get; set; }
        [Display(Name = "Execution date")]
        public DateTime LastExecutionDate { get; set; }
        [Display(Name = "Next execution date")]
        public DateTime NextExecutionDate { get; set; }
        /// <summary>
        /// Has no Display attribute, unlike its neighbours, and holds a TimeSpan rather than a
        /// date.
        /// </summary>
        public TimeSpan ExecutionDate { get; set; }
        [Display(Name = "Number of schemata")]
        public int NumberOfSchemata { get; set; }
        [Display(Name = "Approval status")]
        public string Status { get; set; }
        [Display(Name = "Total commission amount")]
        public string CommissionCycleTotal { get; set; }
        [Display(Name = "Created on")]
        public DateTime CreationDate { get; set; }
        [Display(Name = "Modified on")]
        public DateTime UpdatedOn { get; set; }
        [Display(Name = "Created by")]
        public string CreatedBy { get; set; }



    }

}
