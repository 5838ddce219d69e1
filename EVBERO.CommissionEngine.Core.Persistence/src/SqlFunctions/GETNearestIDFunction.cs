/*
 * Holds the name and creation script of a MySQL function that binary-searches the Activation table
 * by ID for a row whose ActivationDate equals a target date.
 */
namespace EVBERO.CommissionEngine.Core.Persistence.SqlFunctions
{
    public static class GETNearestIDFunction
    {

        public const string FunctionName = "GETNearestID";

        /// <summary>
        /// The script drops the function and then recreates it. A null date becomes today. The
        /// search runs between the smallest and largest ID. When the midpoint ID has no date, for
        /// example because of a gap in IDs, the window around it doubles until the highest of the
        /// first 50 IDs inside it has a date. The result is the last midpoint tried. Narrowing is
        /// only correct when ActivationDate rises with ID.
        /// </summary>
        public const string CreateFunction = @"

              DROP  FUNCTION  IF EXISTS   `GETNearestID`;
CREATE FUNCTION `GETNearestID`(TargetDate datetime) RETURNS int
BEGIN
SET @min = 0;
				SET @max = 0;
				SET @mid = 0;
				SET @SqlQuery = '';
				SET @Boundaries = 0;
				SET @tempDate = null;
                SET @ID = 0;
    
				IF TargetDate is null
				THEN
					Set TargetDate = CAST( NOW() AS Date );
				END IF;

			SET @min = (Select min(ID) From Activation);

			SET @max= (Select max(ID) From Activation);

			IF(@min = @max)
			THEN
			   Set @ID = @min;
			ELSE

			  while (@min <= @max) DO
    
					SET @Boundaries=1;
					SET @mid = (@min + @max) DIV 2;  
					SET @tempDate = (Select L.ActivationDate From Activation as L where L.ID = @mid);
        
					while @tempDate is null
						DO
							SET @Boundaries = @Boundaries*2;
                
							SET @tempDate = (select L.ActivationDate 
											 from Activation as L
											 INNER JOIN (select ID 
															 from Activation 
															 where ID between @mid - @Boundaries and @mid + @Boundaries
															 order by ID
															 limit 50)  as L2
											ON L.ID = L2.ID
											order by ID desc
											limit 1);

						END WHILE;
            
					 IF(TargetDate = @TempDate)
					 THEN
						   SET @min = @max + 1;
					 ELSEIF (TargetDate < @TempDate) THEN  
						   SET @max = @mid-1; 
					 ELSE
						   SET @min = @mid+1;
					 END IF;
	
				END WHILE;  

				Set @ID = @mid;
                
			END IF;
                   		
       RETURN @ID;
END

        ";
    }
}
