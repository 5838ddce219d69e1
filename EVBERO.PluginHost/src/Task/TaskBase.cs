/*
 * Declares an internal class with no members, usable only within this assembly.
 */
namespace EVBERO.PluginHost.Logic.Task
{
   internal class TaskBase
    {
    }
}
