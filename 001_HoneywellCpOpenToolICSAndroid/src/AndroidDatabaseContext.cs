/*
 * Implements IDatabaseContext for Android: each GetPlatform call returns a new
 * SQLitePlatformAndroidN instance for SQLite.Net.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
   public class AndroidDatabaseContext : IDatabaseContext
   {
      public ISQLitePlatform GetPlatform()
      {
         return new SQLitePlatformAndroidN();                  
      }
   }
}
