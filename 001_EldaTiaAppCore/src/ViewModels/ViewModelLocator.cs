/*
 * Empty locator class with no members, so it resolves nothing.
 */
namespace EldaTia.App.Core.ViewModels
{
    public class ViewModelLocator
    {
    }
}
