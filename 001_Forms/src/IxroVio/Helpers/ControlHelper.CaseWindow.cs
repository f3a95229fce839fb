using System.Linq;
using System.Windows;

namespace IxroVio.Helpers
{
    public static partial class ControlHelper
    {
        /// <summary>
        /// Whether a window of type T named name is open for the case env_id (its Tag); such a window is closed,
        /// so that the case is open in one window only (the new one)
        /// </summary>
        public static bool IsEnvIdCaseDetOpen<T>(long env_id, string name) where T : Window
        {
            if (Application.Current == null)
                return false;
            var open = Application.Current.Windows.OfType<T>()
                .Where(w => w.GetType().Name == name && w.Tag is long id && id == env_id).ToList();
            foreach (var w in open)
                w.Close();
            return open.Count > 0;
        }
    }
}
