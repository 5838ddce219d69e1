/*
 * Holds the name and creation script of a MySQL function that derives a cycle transaction's status
 * from all of its evaluation results, across every schema.
 */
namespace EVBERO.CommissionEngine.Core.Persistence.SqlFunctions
{
	public static class GetCycleTransactionStatusFunction
    {

        public const string FunctionName = "GetCycleTransactionStatus";

        /// <summary>
        /// Uses the same rule as the per-schema function, only without the schema filter. A single
        /// distinct StatusID is returned as it is, no rows map to Initial, and several values map
        /// to Mixed. The value is computed as bigint but declared to return int.
        /// </summary>
        public const string CreateFunction = @"
			DROP FUNCTION  IF EXISTS  `GetCycleTransactionStatus`;
			CREATE DEFINER=`root`@`localhost` FUNCTION `GetCycleTransactionStatus`(CycleTransactionID bigint) RETURNS int
			BEGIN
					DECLARE CountEvaluationResults bigint;
					DECLARE Result bigint;
                
					SET CountEvaluationResults = (select count(*) from( SELECT distinct StatusID from EvaluationResult
					where EvaluationResult.CycleTransactionID = CycleTransactionID
					group by StatusID) as StatusRows ) ;

					if CountEvaluationResults = 1 then
						SET Result = (select distinct StatusID from EvaluationResult
						where EvaluationResult.CycleTransactionID = CycleTransactionID);
					
					elseif CountEvaluationResults = 0 then
						SET Result = (select `Status`.ID  from  `Status` where `Status`.Name = 'Initial');
				
					else 
					set Result =(select `Status`.ID  from  `Status` where `Status`.Name = 'Mixed');
					end if ;
					RETURN Result ;
			END
        ";

    }
}
