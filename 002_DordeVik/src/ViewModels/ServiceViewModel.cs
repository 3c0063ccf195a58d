/*
 * Placeholder view model for the service page that only sets its title.
 */
namespace DordeVik.ViewModels;

public partial class ServiceViewModel : BaseViewModel
{
    public ServiceViewModel()
    {
        Title = "Сервис";
    }
}
