/*
 * Contract for a shared company list and an async loader that fills it and reports whether loading
 * succeeded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Act.WebAPI.Contracts;

namespace ActOutlookAddIn.Services
{
    public interface ICompanyService
    {
        List<Company> Companies { get; set; }

        Task<bool> LoadCompanies();
    }
}
