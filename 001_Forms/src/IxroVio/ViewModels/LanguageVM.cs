using IxroVio.Forms.Controls.ControlsVM;

namespace IxroVio.ViewModels
{
    /// <summary>
    /// The view model that the windows take as their DataContext for the texts they show; one for the program
    /// </summary>
    public class LanguageVM : ModelBase
    {
        public static LanguageVM INS { get; } = new LanguageVM();
    }
}
