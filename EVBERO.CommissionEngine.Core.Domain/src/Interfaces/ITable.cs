namespace EVBERO.CommissionEngine.Core.Domain.Interfaces
{
    /// <summary>
    /// A table whose rows carry the creation stamp that the context sets on insert.
    /// </summary>
    public interface ITable
    {
        string CreatedBy { get; set; }
    }
}
