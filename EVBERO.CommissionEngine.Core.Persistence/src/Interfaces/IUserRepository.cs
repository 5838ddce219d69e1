/*
 * Declares the repository contract for User entities, plus the parameter class for its one added
 * search, which yields a list of strings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain.Data;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface IUserRepository : IAsyncRepository<User>
    {
        Task<List<string>> SearchRequesterAgent(string searchText, AgentSearchObject searchObject);
    }

    /// <summary>
    /// Search parameters of IUserRepository.SearchRequesterAgent.
    /// </summary>
    public class AgentSearchObject
    {
        /// <summary>
        /// A non-nullable long, so it reads 0 unless a caller sets it.
        /// </summary>
        public long RequesterID { get; set; }
    }
}
