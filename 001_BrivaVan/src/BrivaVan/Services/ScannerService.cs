/*
 * Opens the scanner screen: Scan asks Prism's navigation service to go to ScannerPage and
 * completes when that navigation does.
 */
using System.Threading.Tasks;
using BrivaVan.Interfaces;
using Prism.Navigation;

namespace BrivaVan.Services
{
    public class ScannerService : IScannerService
    {
        private readonly INavigationService _navigationService;
        public ScannerService(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public async Task Scan()
        {
            await _navigationService.NavigateAsync("ScannerPage");
        } 
    }
}
