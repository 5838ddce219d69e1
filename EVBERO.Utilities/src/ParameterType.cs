/*
 * Rollback is numbered zero, so it is the conversion helpers' fallback.
 */
namespace EVBERO.Utilities; 
public enum ParameterType {
    Rollback,
    Input,
    Output
}
