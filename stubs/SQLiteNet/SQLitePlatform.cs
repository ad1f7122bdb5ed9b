// Stand-in for the SQLite.Net-PCL platform types, which no registry serves: the platform the app
// registers for the data layer. The data layer here runs on sqlite-net-pcl, which brings its own
// native SQLite, so the platform object carries no members.
namespace SQLite.Net.Interop
{
    /// <summary>The SQLite platform the data layer is given.</summary>
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    using SQLite.Net.Interop;

    /// <summary>The SQLite platform of Android 7 (N) and later.</summary>
    public class SQLitePlatformAndroidN : ISQLitePlatform
    {
    }
}
