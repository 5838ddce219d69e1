/*
 * Records a tree of traced steps for one process run, so callers can time them, capture their
 * parameters and read them back newest first. A MethodTracer made by NewMethodTracer starts a step
 * through StartTrace when it is created and ends it through EndTrace on Dispose, so nested using
 * blocks give nested steps with dotted ranks such as 2.1. All steps sit in one list shared by the
 * tracer's methods: Read, Count and Remaining serve rollback, while GetNextStartPoint and
 * IsPerformableStep let a rerun skip steps before a given top-level rank. StopTrace, Destroy and
 * Dispose null the internal state, so tracing must finish before them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Newtonsoft.Json;
using EVBERO.Utilities.Extensions;


namespace EVBERO.Utilities
{
    public class ProcessTracer: IDisposable
    {
        private List<ProcessStep> processSteps;
        public ProcessTrace ProcessTrace; 
        private Stopwatch processStopwatch;        
        private Stopwatch stepStopwatch;
        /// <summary>
        /// Keys are the step objects themselves, compared by reference, and each value is the raw
        /// Stopwatch timestamp taken when the step started.
        /// </summary>
        private Dictionary<ProcessStep, long> stepStarts = new Dictionary<ProcessStep, long>();
        /// <summary>
        /// In distinct mode only the latest step of each name is kept, moved to the end of the list
        /// when it ends.
        /// </summary>
        private bool isDistinct = false;
        private string _TaskReferenceCode = "";
        private StartPoint _startPoint = null;        
        
        /// <summary>
        /// Overwritten by every EndTrace, so the last step to end decides what IsRollable returns.
        /// </summary>
        private bool IsRollableLevel { get; set; }        
        public bool IsDistinct { set { isDistinct = value; } }

        /// <summary>
        /// Blank or whitespace arguments leave the matching field unchanged, so no field can be
        /// cleared here. ProcessTrace is set only by the three-argument constructor, so Update
        /// needs a tracer built with it.
        /// </summary>
        public void Update(string uIDName = "", string uIDValue = "", string status = "", string result = "")
        {
            if (!String.IsNullOrWhiteSpace(uIDName))
                this.ProcessTrace.UIDName = uIDName;

            if (!String.IsNullOrWhiteSpace(uIDValue))
                this.ProcessTrace.UIDValue = uIDValue;

            if (!String.IsNullOrWhiteSpace(status))
                this.ProcessTrace.Status = status;

            if (!String.IsNullOrWhiteSpace(result))
                this.ProcessTrace.Result = result;
        }

        public void EndTrace(string stepName, bool isRollableStep, bool isRollableLevel, params TraceParameter[] prms)
        {
            // StopTrace and Destroy null this stopwatch, so EndTrace must run before either. It
            // isn't used for TimeElapsed, which comes from stepStarts.
            stepStopwatch.Stop();

            if (processSteps == null)  processSteps = new List<ProcessStep>();

            ProcessStep step = new ProcessStep();
            
            // Picks the most recent still-open step with this name, so nested steps of the same
            // name close innermost first. When none matches, the fresh step enters the list only
            // in distinct mode.
            step = processSteps.LastOrDefault(x=> x.StepName == stepName && !x.Closed) ?? step;

            step.StepName = stepName;
            step.IsRollable = isRollableStep;

            //Output Parameters
            step.OutputPrms.AddRange(prms.Where(x => x.Type == ParameterType.Output).ToList());

            long started;
            // Multiplying before dividing keeps millisecond precision: 2,500,000 ticks at a
            // Frequency of 10,000,000 gives 250 ms. A step that was never started through
            // StartTrace gets 0.
            step.TimeElapsed = stepStarts.TryGetValue(step, out started) ? (Stopwatch.GetTimestamp() - started) * 1000 / Stopwatch.Frequency : 0;


            //Adding Rollback Prms..
            step.RollbackPrms.AddRange(prms.Where(x => x.Type == ParameterType.Rollback).ToList());            

            IsRollableLevel = isRollableLevel;
            // Removes every step with this name, including earlier closed ones and the one just
            // matched, then appends it, so it ends up after any children it had. Ranks are not
            // recomputed.
            if (isDistinct) {
                processSteps.RemoveAll(x => x.StepName == stepName);
                processSteps.Add(step);
            }
            

            stepStopwatch.Reset();
            // Once closed, StartTrace no longer treats this step as the parent of new steps.
            step.Closed = true;
        }


        public void EndTrace(string stepName, bool isRollableStep, bool isRollableLevel, List<TraceParameter> prms)
        {
            EndTrace(stepName, isRollableStep, isRollableLevel, prms.ToArray());
        }


        //Read a Step
        public ProcessStep Read()
        {
            // Repeated calls walk backwards through the list. Last throws when every step has been
            // read, so call HasStep first.
            if (processSteps == null || !(processSteps.Count() > 0)) return null;

            ProcessStep step = processSteps.Last(x => !x.IsReaded);

            step.IsReaded = true;

            return step;
        }

        /// <summary>
        /// Find how many steps remains for process. Passing true returns the all steps.
        /// </summary>
        /// <param name="allSteps"></param>
        /// <returns></returns>
        public int Count(bool allSteps = false)
        {
            // Neither count looks at IsReaded; without allSteps only steps ended as rollable are
            // counted.
            if (allSteps)
                return processSteps == null ? 0 : processSteps.Count();
            else
                return processSteps == null ? 0 : processSteps.Where(x => x.IsRollable == true).Count();

        }

        public string RemainingStepsNames(bool allSteps = false)
        {
            if (allSteps)
                return processSteps == null ? "" : string.Join(", ", processSteps.Select(x => x.StepName).ToArray());
            else
                return processSteps == null ? "" : string.Join(", ", processSteps.Where(x => x.IsRollable == true).Select(x => x.StepName).ToArray());
        }


        /// <summary>
        /// With allSteps the internal list itself is returned, so changes to it change the tracer.
        /// The filtered form is a new list.
        /// </summary>
        public List<ProcessStep> Remaining(bool allSteps = false)
        {
            if (allSteps)
                return processSteps == null ? new List<ProcessStep>() : processSteps;
            else
                return processSteps == null ? new List<ProcessStep>() : processSteps.Where(x => x.IsRollable == true).ToList();

        }

        /// <summary>
        /// Matches by reference and returns -1 for a step that isn't in the list.
        /// </summary>
        public int GetStepRank(ProcessStep step)
        {
            return processSteps.FindIndex(x => x == step);
        }

        public string GetTaskReferenceCode()
        {
            return _TaskReferenceCode; 
        }


        public string GetLastStepName()
        {
            if(processSteps != null && processSteps.Count() > 0)
            {
                return processSteps.LastOrDefault().StepName;
            }

            return string.Empty;
        }

        public int GetLastStepNumber()
        {
            if (processSteps != null && processSteps.Count() > 0)
            {
                int rank = 0;
                // Only top-level ranks parse: "3" gives 3, while "2.1" or the ranking-error mark
                // gives 0.
                int.TryParse(processSteps.LastOrDefault().Rank, out rank);
                return rank;
            }

            return 0;
        }


        /// <summary>
        /// StepNumber follows the same parsing as GetLastStepNumber, so a nested last step yields 0
        /// while StepName is still set; with no steps both stay at their defaults.
        /// </summary>
        public StartPoint GetNextStartPoint()
        {
            StartPoint startPoint = new StartPoint();
            if (processSteps != null && processSteps.Count() > 0)
            {
                ProcessStep lastStep = processSteps.LastOrDefault();

                int stepNumber = 0;

                if (lastStep != null)
                {
                    int.TryParse(lastStep.Rank, out stepNumber);
                    startPoint.StepNumber = stepNumber;
                    startPoint.StepName = lastStep.StepName;
                }
            }
            return startPoint;            
        }

        public void HandleStartPoint(StartPointBusinessBaseResponse response)
        {
            try
            {
                // On success the start point gets the fixed StepNumber -100 with the success
                // message as its name, which IsPerformableStep treats as no restriction. Any other
                // code resumes from the last recorded step.
                if(response.Code == ResponseCode.success.Code())
                {
                    response.StartPoint = new StartPoint() { StepName = ResponseCode.success.Message(), StepNumber = -100};
                }
                else
                {
                    response.StartPoint = GetNextStartPoint();
                }
            }
            catch(Exception ex)
            {
                //swallow for now.
            }
        }

        public bool IsPerformableStep()
        {
            // Steps are skipped until the last recorded top-level rank reaches the start point:
            // with StepNumber 3 and last rank "2", 2 < 3 gives false; at "3" it gives true. A
            // nested last rank parses as 0 and also gives false.
            if(_startPoint != null && _startPoint.StepNumber > 0 && this.GetLastStepNumber() < _startPoint.StepNumber)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Conctructor
        /// </summary>
        /// <param name="startPoint"></param>
        public ProcessTracer(StartPoint startPoint = null)
        {            
            processSteps = new List<ProcessStep>();
            stepStopwatch = new Stopwatch();
            processStopwatch = new Stopwatch();
            // Process time counts from construction; GetProcessingTime stops it.
            processStopwatch.Start();
            _TaskReferenceCode = UtilitiesAPI.GenerateTracerTaskReference();
            _startPoint = startPoint;            
        }
        
        /// <summary>
        /// Only this constructor creates ProcessTrace, which Update writes into.
        /// </summary>
        public ProcessTracer(int process, string uIDName, string uIDValue) : this(startPoint: null)
        {
            this.ProcessTrace = new ProcessTrace() { Process = process, UIDName = uIDName, UIDValue = uIDValue };
        }

        public bool HasStep()
        {
            if (processSteps == null || !(processSteps.Count() > 0))
                return false;

            return processSteps.Any(x => !x.IsReaded);

        }

        public long GetProcessingTime()
        {
            if (processStopwatch == null) return 0;

            // Stopping freezes the value, so every later call returns the same elapsed time. It
            // returns 0 after Destroy.
            processStopwatch.Stop();

            return processStopwatch.ElapsedMilliseconds;
        }

        public bool IsRollable()
        {
            if (processSteps == null || !(processSteps.Count() > 0))
                return false;

            return IsRollableLevel;
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public List<ProcessStep> GetTracer()
        {
            if (processSteps != null)
            {
                return processSteps;
            }

            return new List<ProcessStep>();
        }


        public void StartTrace(string stepName, params TraceParameter[] inputPrms)
        {
            stepStopwatch.Start();

            ProcessStep step = new ProcessStep();
            // The start time is keyed by this step object so EndTrace can find it after matching
            // the step by name.
            stepStarts[step] = Stopwatch.GetTimestamp();

            //Main Step
            step.StepName = stepName;

            //Input Parameters
            step.InputPrms.AddRange(inputPrms);

            // Depth is the number of open steps, and the parent is the latest open one. The new
            // rank is the parent's rank plus one more than the number of its children at this
            // depth. With "1" closed and nothing open the next rank is "2"; a step started while
            // "2" is open gets "2.1", then "2.2". The step isn't counted yet because it is added
            // only after ranking.
            try
            {
                var currentLevelRank = processSteps.Where(x => x.Closed == false).Count();

                var lastOpenStep = processSteps.LastOrDefault(x => x.Closed == false);

                step.Rank = (lastOpenStep != null ? lastOpenStep.Rank + "." : "") + (processSteps.Where(x => (lastOpenStep == null || x.Rank.StartsWith(lastOpenStep.Rank)) && x.Rank.Where(y => y == '.').Count() == currentLevelRank).Count() + 1);
            }
            catch(Exception ex)
            {
                step.Rank = "X_X"; //Ranking Error
            }

            processSteps.Add(step);
        }

        public void StopTrace()
        {
            // After this, StartTrace and EndTrace can no longer be used, since both touch this
            // stopwatch.
            stepStopwatch = null;
        }

        /// <summary>
        /// Afterwards, the null-checked getters return empty lists, 0 or empty strings.
        /// </summary>
        public void Destroy()
        {
            stepStopwatch = null;
            processSteps = null;
            processStopwatch = null;
        }

        /// <summary>
        /// The step starts at once through AttachTo; it ends only when the returned MethodTracer is
        /// disposed, so wrap it in a using block.
        /// </summary>
        public MethodTracer NewMethodTracer(string methodName, bool isRollableStep, bool isRollableLevel, params Expression<Func<object>>[] inputParameters)
        {
            MethodTracer methodTracer = new MethodTracer(methodName, inputParameters);
            methodTracer.AttachTo(this, isRollableStep, isRollableLevel);
            return methodTracer;
        }

        /// <summary>
        /// Starts a step that is neither rollable nor marks the level as rollable.
        /// </summary>
        public MethodTracer NewMethodTracer(string methodName, params Expression<Func<object>>[] inputParameters)
        {
            MethodTracer methodTracer = new MethodTracer(methodName, inputParameters);
            methodTracer.AttachTo(this, false, false);
            return methodTracer;
        }

        /// <summary>
        /// Disposing the tracer drops all recorded steps, so read them before the using block ends.
        /// </summary>
        public void Dispose()
        {
            this.Destroy();
        }
    }

    public class ProcessStep
    {
        public string StepName { get; set; }
        /// <summary>
        /// JSON output keeps only StepName, InputPrms and OutputPrms.
        /// </summary>
        [JsonIgnore]
        public bool IsRollable { get; set; }
        [JsonIgnore]
        public Dictionary<string,object> RollbackPrms { get; set; }        
        [JsonIgnore]
        public long TimeElapsed { get; set; }
        public List<TraceParameter> InputPrms { get; set; }
        public List<TraceParameter> OutputPrms { get; set; }
        [JsonIgnore]
        public bool IsReaded { get; set; }
        [JsonIgnore]
        public bool Closed { get; set; }
        [JsonIgnore]
        public string Rank { get; set; }

        public ProcessStep()
        {
            // Case-insensitive keys let rollback names match whether or not they were upper-cased.
            RollbackPrms = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            InputPrms = new List<TraceParameter>();
            OutputPrms = new List<TraceParameter>();
        }

        /// <summary>
        /// Finds a rollback value by the name taken from the expression; the dictionary indexer
        /// throws KeyNotFoundException when no value was stored under that name.
        /// </summary>
        public object GetParameter(Expression<Func<object>> parameterName)
        {
            return this.RollbackPrms[
                UtilitiesAPI.GetExpressionName(
                    parameterName
                    )
            ];
        }
    }

    public class TraceParameter
    {
        public string Name { get; set; }
        public Object Value { get; set; }
        /// <summary>
        /// Type is left out of XML output, so a parameter read back from XML has the default type.
        /// </summary>
        [XmlIgnoreAttribute]
        public ParameterType Type { get; set; }

        public TraceParameter(string name, Object value, ParameterType type)
        {
            // Only rollback names are upper-cased; RollbackPrms lookups ignore case, so the
            // original spelling still matches.
            if (type == ParameterType.Rollback)
                Name = name.ToUpper();
            else Name = name;

            Value = value;
            this.Type = type;
        }

        public TraceParameter()
        {
        }
    }
    /// <summary>
    /// Ties one traced step to a using scope: input values are captured at construction, the step
    /// opens in AttachTo, and outputs and rollback values gathered meanwhile are passed to EndTrace
    /// on Dispose.
    /// </summary>
    public class MethodTracer : IDisposable
    {
        string _methodName;
        ProcessTracer _tracer;

        bool _isRollableStep = false;
        bool _isRollableLevel = false;

        List<TraceParameter> _inputParameters = new List<TraceParameter>();
        List<TraceParameter> _outputParameters = new List<TraceParameter>();
        List<TraceParameter> _rollbackPrms = new List<TraceParameter>();

        public MethodTracer(string methodName, params Expression<Func<object>>[] inputParameters)
        {
            // Names and values are taken here, before the step starts, so later changes to the
            // variables aren't reflected in the inputs.
            foreach (var iprm in inputParameters)
            {

                string name = UtilitiesAPI.GetExpressionName(iprm);
                object value = UtilitiesAPI.GetExpressionValue(iprm);

                _inputParameters.Add(new TraceParameter() { Name = name, Value = value, Type = ParameterType.Input });
            }
            _methodName = methodName;
        }

        public void AttachTo(ProcessTracer tracer, bool isRollableStep, bool isRollableLevel)
        {
            _tracer = tracer;
            // The inputs are copied into the step now; the step's rank depends on which steps are
            // open at this moment.
            _tracer.StartTrace(_methodName, _inputParameters.ToArray());
            _isRollableStep = isRollableStep;
            _isRollableLevel = isRollableLevel;
        }

        /// <summary>
        /// Requires AttachTo to have run, since it ends the step on the attached tracer.
        /// </summary>
        public void Dispose()
        {
            // Rollback values travel with the outputs; EndTrace sorts them by Type into OutputPrms
            // and RollbackPrms.
            _outputParameters.AddRange(_rollbackPrms);
            _tracer.EndTrace(_methodName, _isRollableStep, _isRollableLevel, _outputParameters.ToArray());
        }

        public void SetOutputParameters(params Expression<Func<object>>[] outputParameters)
        {
            // Before AttachTo there is no tracer, and the parameters are silently dropped.
            if (_tracer != null)
            {
                foreach (var oprm in outputParameters)
                {
                    string name = UtilitiesAPI.GetExpressionName(oprm);
                    object value = UtilitiesAPI.GetExpressionValue(oprm);

                    _outputParameters.Add(new TraceParameter() { Name = name, Value = value, Type = ParameterType.Output });
                }
            }
        }

        public void SetRollbackParameters(params Expression<Func<object>>[] rollbackParameters)
        {
            if (_tracer != null)
            {
                foreach (var rprm in rollbackParameters)
                {
                    string name = UtilitiesAPI.GetExpressionName(rprm);
                    object value = UtilitiesAPI.GetExpressionValue(rprm);

                    _rollbackPrms.Add(new TraceParameter() { Name = name, Value = value, Type = ParameterType.Rollback });
                }
            }
        }

        /// <summary>
        /// Handles the same three kinds as the specific setters, but again only once a tracer is
        /// attached.
        /// </summary>
        public void SetParameters(ParameterType parameterType, params Expression<Func<object>>[] parameters)
        {
            if (_tracer != null)
            {
                switch (parameterType)
                {
                    case ParameterType.Rollback:
                        foreach (var eprm in parameters)
                        {
                            string name = UtilitiesAPI.GetExpressionName(eprm);
                            object value = UtilitiesAPI.GetExpressionValue(eprm);

                            _rollbackPrms.Add(new TraceParameter() { Name = name, Value = value, Type = parameterType });
                        }
                        break;
                    case ParameterType.Input:
                        foreach (var eprm in parameters)
                        {
                            string name = UtilitiesAPI.GetExpressionName(eprm);
                            object value = UtilitiesAPI.GetExpressionValue(eprm);

                            _inputParameters.Add(new TraceParameter() { Name = name, Value = value, Type = parameterType });
                        }
                        break;
                    case ParameterType.Output:
                        foreach (var eprm in parameters)
                        {
                            string name = UtilitiesAPI.GetExpressionName(eprm);
                            object value = UtilitiesAPI.GetExpressionValue(eprm);

                            _outputParameters.Add(new TraceParameter() { Name = name, Value = value, Type = parameterType });
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// A StepNumber of 0 or less means no resume point, and -100 marks a successful run.
    /// </summary>
    public class StartPoint
    {
        public int StepNumber { get; set; }
        public string StepName { get; set; }
    }
    public class BusinessBaseResponse
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }

    public class StartPointBusinessBaseResponse: BusinessBaseResponse
    {
        public StartPoint StartPoint { get; set; }
        public StartPointBusinessBaseResponse()
        {
            // Starts with an empty start point so that HandleStartPoint leaves one in place if it
            // fails.
            this.StartPoint = new StartPoint();
        }
    }

    /// <summary>
    /// Update sets UIDName, UIDValue, Status and Result; the three-argument ProcessTracer
    /// constructor sets Process and the UID fields.
    /// </summary>
    public class ProcessTrace
    {
        public int Process { get; set; }
        public string UIDName { get; set; }
        public string UIDValue { get; set; }
        public string Status { get; set; }
        public long TimeElapsed { get; set; }
        public int FKRecordId { get; set; }
        public string Result { get; set; }
    }
}
