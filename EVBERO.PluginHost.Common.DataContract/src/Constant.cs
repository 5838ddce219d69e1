/*
 * Gathers the plugin host's shared key strings, numeric status codes and simple data contracts.
 * DataBag is a string-keyed store: its indexer reads a missing key as default(T) instead of
 * throwing, and its setter adds or replaces. The remaining classes are plain records describing
 * processes, the plugins attached to them with an Ordinary value, and scheduled tasks.
 */
using System;
using System.Collections.Generic;

namespace EVBERO.PluginHost.Common.DataContract
{
	public static class Constant
	{
		public static string Task_Parameter = "Task_Parameter";

		public static string Plugin_Process_Status = "Plugin_Process_Status";
		public static string Plugin_Process_IsDuplicate = "Plugin_Process_IsDuplicate";

		
		public static string Plugin_Process_Key_ActivationFetch = "ActivationFetch";
		public static string Plugin_Process_Key_ActivationHistory = "ActivationHistory";
		public static string Plugin_Process_Key_TranslateActivations = "TranslateActivations";
		public static string Plugin_Process_Key_CommissionDataMap = "CommissionDataMap";
		public static string Plugin_Process_Key_EventsData = "EventsData";
		public static string Plugin_Process_Key_CommissionDataStore = "CommissionDataStore";
		public static string Plugin_Process_Key_PayoutDataFetch = "PayoutDataFetch";
		public static string Plugin_Process_Key_InsertPayout = "InsertPayout";
		public static string Plugin_Process_Key_ProcessPayment = "ProcessPayment";

		/// <summary>
		/// Numeric task states run from 1 to 4; they are plain ints, separate from the string
		/// plugin statuses declared below.
		/// </summary>
		public static int Task_Process_Status_Pending = 1;
		public static int Task_Process_Status_Processing = 2;
		public static int Task_Process_Status_Completed = 3;
		public static int Task_Process_Status_Faild = 4;

		public static string Plugin_Process_Status_Success = "Success";
		public static string Plugin_Process_Status_Faild = "Faild";

		public static string Plugin_Process_Status_Faild_Reason = "Plugin_Process_Status_Faild_Reason";
		public static string Plugin_Process_Status_MarkAsComplete = "Plugin_Process_Status_MarkAsComplete";
		public static string Plugin_Process_Status_MarkAsComplete_Reason = "Plugin_Process_Status_MarkAsComplete_Reason";


		public static string Previous_Plugin_Input = "Previous_Plugin_Input";


		public static string Nobill_UserName = "Nobill_UserName";
		public static string Nobill_Password = "Nobill_Password";
		public static string Nobill_URL = "Nobill_URL";
		public static string Nobill_ForceDeleteCustomer = "Nobill_ForceDeleteCustomer";
		public static string Nobill_CustomerIDPrefix = "Nobill_CustomerIDPrefix";
		public static string ConnectionString = "ConnectionString";

		/// <summary>
		/// The explicit values fix each code's integer form; for example, casting
		/// ErrorCode_TaskNotAdded gives 601.
		/// </summary>
		public enum ResultCode
		{
			Success = 200,
			ErrorCode_Unhandled = 500,
			ErrorCode_TaskNotAdded = 601,
			ErrorCode_NoTaskHasbeenSuspended = 602
		}

		/// <summary>
		/// These hold int copies of the enum values, computed once when the class is first
		/// initialised.
		/// </summary>
		public static int ErrorCode_Unhandled = (int)ResultCode.ErrorCode_Unhandled;
		public static int ErrorCode_TaskNotAdded = (int)ResultCode.ErrorCode_TaskNotAdded;
		public static int ErrorCode_NoTaskHasbeenSuspended = (int)ResultCode.ErrorCode_NoTaskHasbeenSuspended;
	}

	/// <summary>
	/// Enumerating a DataBag yields only the stored values, never their keys.
	/// </summary>
	public class DataBag<T> : System.Collections.IEnumerable
	{
		private Dictionary<string, T> _contextData = new Dictionary<string, T>();
		/// <summary>
		/// Returns the live dictionary itself, so entries changed through it are seen by the
		/// indexer, and the reverse is also true.
		/// </summary>
		public Dictionary<string, T> ContextData
		{
			get
			{
				return _contextData;
			}
		}

		public T this[string Key]
		{
			get
			{
				// TryGetValue leaves rtnData at default(T) on a miss, so a missing key reads as
				// null for reference types or 0 for int, with no exception.
				T rtnData;
				_contextData.TryGetValue(Key, out rtnData);
				return rtnData;
			}
			set
			{
				// Assigning to a key that already exists replaces its value rather than throwing,
				// so the last write wins.
				if (_contextData.ContainsKey(Key))
					_contextData[Key] = value;
				else
					_contextData.Add(Key, value);
			}
		}

		public bool ContainsKey(string key)
		{
			return _contextData.ContainsKey(key);
		}

		public bool IsEmpty()
		{
			return (_contextData.Count == 0);
		}

		/// <summary>
		/// The iterator runs lazily; if the dictionary changes while it is being enumerated, the
		/// next step throws InvalidOperationException.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			foreach (T item in ContextData.Values)
			{
				yield return item;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

	}

	public class CommonProcessAdapterConfig
	{
		public int ProcessID { get; set; }
		public string ProcessName { get; set; }
		public int PluginID { get; set; }
		public string PluginName { get; set; }
		public int Ordinary { get; set; }
	}

	public class ProcessDataContract
	{
		public int ProcessID;
		public string ProcessName;
	}

	public class ProcessAdapterDataContract
	{
		public int ProcessID;
		public string ProcessName;
		public int PluginID;
		public string PluginName;
		public int Ordinary;
	}

	public class TaskDataContract
	{
		public Guid RefID { get; set; }
		public string Param { get; set; }
		public DateTime RunDateTime { get; set; }
		public int ProcessID { get; set; }
	}
}
