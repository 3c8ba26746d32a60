/*
 * Subclass of RecruitmentScannerViewModel that adds no members of its own.
 */
#nullable disable
namespace EldaTia.App.Core.ViewModels;

public class RecruitmentScannerViewModel_old : RecruitmentScannerViewModel
{
}
