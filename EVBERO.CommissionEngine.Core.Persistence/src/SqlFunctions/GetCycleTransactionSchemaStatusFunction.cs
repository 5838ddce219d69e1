/*
 * Holds the name and creation script of a MySQL function that returns one status ID for a pair of
 * cycle transaction and schema, based on their evaluation results.
 */
namespace EVBERO.CommissionEngine.Core.Persistence.SqlFunctions
{
	public static class GetCycleTransactionSchemaStatusFunction
    {

        public const string FunctionName = "GetCycleTransactionSchemaStatus";

        /// <summary>
        /// Counts the distinct StatusID values among the matching EvaluationResult rows. Exactly
        /// one value returns that status, zero rows return the status named Initial, and two or
        /// more values return the status named Mixed. For example, results all Paid yield Paid,
        /// while Paid plus Failed yield Mixed.
        /// </summary>
        public const string CreateFunction = @"
DROP FUNCTION  IF EXISTS  `GetCycleTransactionSchemaStatus`;
  CREATE DEFINER=`root`@`localhost` FUNCTION `GetCycleTransactionSchemaStatus`(CycleTransactionID bigint, SchemaID bigint) RETURNS bigint
BEGIN
				DECLARE Count bigint;
				DECLARE Result bigint;

				set Count = (select count(*) from( SELECT distinct StatusID from EvaluationResult
				where EvaluationResult.CycleTransactionID = CycleTransactionID
				and  EvaluationResult.SchemaID = SchemaID
				group by StatusID) as StatusRows ) ;

				if Count = 1 then
					set Result = (select distinct StatusID from EvaluationResult
					where EvaluationResult.CycleTransactionID = CycleTransactionID
					and  EvaluationResult.SchemaID = SchemaID);
                    
				elseif Count = 0 then
					set Result = (select `Status`.ID  from  `Status` where `Status`.Name = 'Initial');
				
                else 
				set Result =(select `Status`.ID  from  `Status` where `Status`.Name = 'Mixed');
                
				end if ;
                
				RETURN Result ;
                END
        ";

    }
}
