/*
 * Fetches the company list through the web API client and caches it in a public list, reporting
 * success as a boolean instead of throwing. Each load is bracketed by begin and end log entries,
 * and any exception is logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Act.WebAPI;
using Act.WebAPI.Contracts;
using Act.WebAPI.Repository;

namespace ActOutlookAddIn.Services
{
    public class CompanyService : ICompanyService
    {
        private ILogSupport _logSupport;
        private IApiClient _client;
        private const string TypeName = "CompanyService";
        public List<Company> Companies { get; set; } = new List<Company>();

        public CompanyService(IApiClient client, ILogSupport logSupport)
        {
            _logSupport = logSupport;
            _client = client;
        }

        public async Task<bool> LoadCompanies()
        {
            var success = false;
            _logSupport.BeginMethod(TypeName, "LoadCompanies");
            try
            {
                var response = await _client.CompaniesGetAsync();
                // Companies is replaced only after a successful fetch, so on failure the previous
                // list stays, which starts empty rather than null.
                Companies = response.Result.ToList();
                success = true;
            }
            catch (Exception exception)
            {
                _logSupport.LogError(exception, "LoadCompanies");
            }

            // Runs on both the success and the failure path, because the catch block does not
            // rethrow.
            _logSupport.EndMethod(TypeName, "LoadCompanies");

            return success;
        }
    }
}
