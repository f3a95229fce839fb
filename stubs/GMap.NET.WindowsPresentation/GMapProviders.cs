// Stand-in for GMap.NET's map providers (the tile sources). The stand-in control draws no tiles,
// so a provider is only its name, kept by the control it is given to.
namespace GMap.NET.MapProviders
{
    public class GMapProvider
    {
        internal GMapProvider(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class GMapProviders
    {
        public static readonly GMapProvider GoogleMap = new GMapProvider("GoogleMap");
    }
}
