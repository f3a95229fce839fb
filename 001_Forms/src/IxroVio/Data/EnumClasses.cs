namespace IxroVio.Data
{
    /// <summary>
    /// Enums the windows share (used through "using static IxroVio.Data.EnumClasses")
    /// </summary>
    public static class EnumClasses
    {
        /// <summary>
        /// The Tag of a window's header buttons: 1 close, 2 maximize, 3 minimize (to the tray)
        /// </summary>
        public enum EButtonClick
        {
            CloseWindow = 1,
            MaximizeWindow = 2,
            ToTrayWindow = 3
        }
    }
}
