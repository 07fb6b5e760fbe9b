/*
 * Opens the URL given as the command's string parameter through the platform's URI handler, and
 * sends any failure to the injected alert service as an OperationDetail with code 999. The
 * navigation callbacks do nothing.
 */
using System;
using System.Windows.Input;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    public class AboutPageViewModel : BindableBase, INavigationAware
    {
        private readonly IAlertService _alertService;

        public AboutPageViewModel(IAlertService alertService)
        {
            _alertService = alertService;
        }
        public ICommand ClickCommand
        {
            // A new Command is built on each property read; a null or malformed url makes the Uri
            // constructor throw, which the catch reports as an alert.
            get { return new Command<string>(async url =>
            {
                try
                {
                    Device.OpenUri(new Uri(url));
                }
                catch (Exception e)
                {
                    var operationDetail = new OperationDetail(999, e, "");
                    await _alertService.DisplayAlertUsingErrorInfo(operationDetail);
                }
             });
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }
    }
}
