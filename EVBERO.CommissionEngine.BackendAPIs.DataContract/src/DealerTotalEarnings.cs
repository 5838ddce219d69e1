/*
 * Places a dealer's monthly commission total into an earning level and reports progress toward the
 * next level. A static TotalEarningsConfigurations maps each DealerEarningLevel to a LevelRange
 * whose Start is inclusive and End exclusive, with an End of 0 meaning no upper bound; LevelRange
 * can parse these from text such as "100-200" or "500+". The level, the amount still needed and
 * the progress percentage are all computed on read from CurrentMonthTotalCommissions against that
 * shared map, so Configs must be filled before any of them is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class DealerTotalEarningsReport
    {
        /// <summary>
        /// Configs is static and mutable, so every instance reads the same level table, and it
        /// starts out empty; First() and Last() on an empty table throw InvalidOperationException.
        /// </summary>
        public static TotalEarningsConfigurations Configs = new TotalEarningsConfigurations();

        public static DealerEarningLevel GetMonthlyEarningsLevel(double amount)
        {
            // A range matches when amount >= Start and either End is 0 or amount < End. With one
            // level at 0-100 and the next at 100+, an amount of 100 picks the second.
            // SingleOrDefault throws if two ranges both match; if none matches, Key is the enum's
            // default value.
            var dealerCommissionLevel = Configs.LevelRanges.Where(r => amount >= r.Value.Start && (r.Value.End == 00 || amount < r.Value.End)).
                                            SingleOrDefault().Key;

            return dealerCommissionLevel;
        }
        public double CurrentMonthTotalCommissions { get; set; }
        public double CurrentYearTotalCommissions { get; set; }
        public string CurrentMonthLevel
        {
            get
            {
                // Treats the first enumerated entry as the lowest level. Below its Start the
                // result is an empty string, not the default enum value.
                if(CurrentMonthTotalCommissions >= Configs.LevelRanges.First().Value.Start)
                {
                    var dealerCommissionLevel = Configs.LevelRanges.Where(r => CurrentMonthTotalCommissions >= r.Value.Start && (r.Value.End == 00 || CurrentMonthTotalCommissions < r.Value.End)).
                                            SingleOrDefault().Key;
                    return dealerCommissionLevel.ToString();
                }
                else
                    return string.Empty;
            }
            private set { }
        }

        public double NeededAmountForNextLevel 
        {
            get
            {
                // This getter also sets NextLevelAvailable, so NextLevelAvailable is only filled
                // once this property has been read.
                var currentLevelRange = Configs.LevelRanges.Where(r => CurrentMonthTotalCommissions >= r.Value.Start && (r.Value.End == 00 || CurrentMonthTotalCommissions < r.Value.End)).
                                            SingleOrDefault();

                // LevelRange is a class, so the default pair has a null Value, which marks "no
                // range matched". The distance to the first level is then returned; for example, a
                // first Start of 100 and a total of 40 give 60.
                if (currentLevelRange.Value == null)
                {
                    var firstLevel = Configs.LevelRanges.First();
                    NextLevelAvailable = firstLevel.Key.ToString();
                    return Math.Round(firstLevel.Value.Start - CurrentMonthTotalCommissions, 3);
                }

                // Key + 1 requires the next level to be the adjacent enum value and a key in
                // LevelRanges, or the indexer throws KeyNotFoundException. For example, a total of
                // 150 in a level whose successor starts at 200 gives 50.
                if (currentLevelRange.Key < Configs.LevelRanges.Last().Key)
                {
                    var nextLevel = currentLevelRange.Key + 1;
                    NextLevelAvailable = nextLevel.ToString();
                    return Math.Round(Configs.LevelRanges[nextLevel].Start - CurrentMonthTotalCommissions, 3);
                }
                else
                {
                    // At the last level there is nothing to reach, so the next level is empty and
                    // the needed amount is 0.
                    NextLevelAvailable = string.Empty;

                    return 0;
                }
            }
            private set { }
        }
        /// <summary>
        /// Written only by the NeededAmountForNextLevel getter.
        /// </summary>
        public string NextLevelAvailable { get; private set; }
        public double ELoad { get; set; }
        public string Date { get; set; }
        public int CurrentMonthProgress
        {
            get
            {
                // Goes through CurrentMonthLevel, so a total below the first level's Start reports
                // 0.
                if (string.IsNullOrEmpty(CurrentMonthLevel))
                    return 0;
                // The level name is parsed back into the enum to index the table.
                var currentLevelRange = Configs.LevelRanges[Enum.Parse<DealerEarningLevel>(CurrentMonthLevel)];
                // The open-ended top level always reports full progress.
                if (currentLevelRange.End == 00)
                    return 100;
                // For example, with Start 100, End 200 and a total of 150, progress is 0.5, which
                // is returned as 50.
                var progress = (CurrentMonthTotalCommissions - currentLevelRange.Start) / (currentLevelRange.End - currentLevelRange.Start);
                return (int) Math.Round(progress * 100);
                
            } 
            private set { }
        }
    }
    public class TotalEarningsConfigurations
    {
        public Dictionary<DealerEarningLevel, LevelRange> LevelRanges { get; set; }
        public TotalEarningsConfigurations()
        {
            LevelRanges = new Dictionary<DealerEarningLevel, LevelRange>();
        }
    }
    public class LevelRange
    {
        public double Start { get; set; }
        public double End { get; set; }

        public LevelRange(double start, double end)
        {
            Start = start;
            End = end;
        }
        /// <summary>
        /// Text containing '-' gives both bounds; any other text is split on '+' and only Start is
        /// read, so End stays 0 and the range is open-ended. For example, "100 - 200" gives 100 and
        /// 200, and "500+" gives Start 500 with End 0.
        /// </summary>
        public LevelRange(string rangeExpression)
        {
            if (!string.IsNullOrWhiteSpace(rangeExpression))
            {
                try
                {
                    if (rangeExpression.Contains('-'))
                    {
                        var rangeSplitted = rangeExpression.Split('-');
                        // double.Parse uses the current culture, so the decimal separator in the
                        // text must match it.
                        this.Start = double.Parse(rangeSplitted[0].Trim());
                        this.End = double.Parse(rangeSplitted[1].Trim());
                    }
                    else
                    {
                        var rangeSplitted = rangeExpression.Split('+');
                        this.Start = double.Parse(rangeSplitted[0].Trim());
                    }
                }
                catch { }
            }
        }
    }
}
