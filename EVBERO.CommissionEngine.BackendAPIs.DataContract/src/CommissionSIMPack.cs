/*
 * Describes one SIM pack's commission record with a breakdown per element. ElementAmounts maps a
 * string key to EvaluatedElementDetails, and TotalElementAmount sums their Amount values into a
 * three-decimal string each time it is read. EvaluatedElementDetails.FromXmlString builds element
 * rows from the children of an XML document's root, reading Name, PayoutDate and Amount from each.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Linq;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class CommissionSIMPack
    {
        [Display(Name = "Activation date")]
        public DateTime ActivationDate { get; set; }
        
        [Display(Name = "First Payable Event date")]
        public DateTime FirstPayableEventDate { get; set; }
        
        /// <summary>
        /// The display label is "Account No" although the property is named ImsiOrKitCode.
        /// </summary>
        [Display(Name = "Account No")]
        public string ImsiOrKitCode { get; set; }

        [Display(Name = "Primary IMSI")]
        public string PrimaryImsi { get; set; }
        
        [Display(Name = "Distribution Channel")]
        public string DistributionChannel { get; set; }
        
        /// <summary>
        /// The display label is "Activation Channel" although the property is named SalesChannel.
        /// </summary>
        [Display(Name = "Activation Channel")]
        public string SalesChannel { get; set; }

        [Display(Name = "Distributed by")]
        public string DistributedBy { get; set; }
        
        [Display(Name = "Activated by")]
        public string ActivationDealerCode { get; set; }
        
        [Display(Name = "Quality Grade")]
        public string QualityGrade { get; set; }

        public Dictionary<string, EvaluatedElementDetails> ElementAmounts { get; set; }
        
        [Display(Name = "MSISDN")]
        public string MSISDN { get; set; }
        
        [Display(Name = "Total Element Amount")]
        public string TotalElementAmount
        {
            // Recomputed on every read: a null or empty dictionary yields "0.000"; amounts 1.5 and
            // 2.25 yield "3.750". The format uses the current culture, so the decimal separator
            // follows it.
            get
            {
                var totalAmount = 0.000;

                if (this.ElementAmounts != null && this.ElementAmounts.Count > 0)
                {
                    totalAmount = this.ElementAmounts.Sum(e => e.Value.Amount);
                }
                return $"{totalAmount:0.000}";
            }
            // The private setter discards any value, so the property always reflects
            // ElementAmounts.
            private set { }
        }
    } 
    public class EvaluatedElementDetails
    {
        public string ElementName { get; set; }
        public double Amount { get; set; }
        public DateTime PayoutDate { get; set; }
        public int Volume { get; set; }
        public int Order { get; set; }

        public static List<EvaluatedElementDetails> FromXmlString(string xmlString)
        {
            // XDocument.Parse throws on malformed XML. Each direct child of the root becomes one
            // row, whatever its name.
            var xDoc = XDocument.Parse(xmlString);

            // A missing Name element casts to null, but a missing PayoutDate or Amount makes the
            // explicit cast throw. Volume and Order are not read and stay 0.
            var elements = xDoc.Root.Elements().Select(e => new EvaluatedElementDetails
            {
                ElementName = (string)(e.Element("Name")),
                PayoutDate = (DateTime)(e.Element("PayoutDate")),
                Amount = (double)(e.Element("Amount")),
            }).ToList();

            return elements;
        }
    }
}
