using System.IO;
using BrandingNS;
using Configuration.Structs;
using Newtonsoft.Json;

namespace Configuration.Store
{
    /// <summary>
    /// The cache of the add-in's settings in DATADIR\Cache: the last pab_initialize answer
    /// (pas.bin) and the two icons (i16.bin, i32.bin), so the add-in starts with them before the
    /// server answers again, or when it can't.
    /// </summary>
    public class PhishAlertSettingStore
    {
        /// <returns>The defaults of the branding when nothing is cached yet.</returns>
        public PhishAlertSetting Read()
        {
            var json = new StoreInDataDir(ProductPathSymbolicName.DATADIR_Cache_pasDOTbin).ReadString();
            var phishAlertSetting = new PhishAlertSetting(string.IsNullOrEmpty(json) ? new PabInitializeJsonStruct() : PabInitializeJsonStruct.FromJsonAsString(json));

            phishAlertSetting.Icon16ImageBuffer = ReadBytes(ProductPathSymbolicName.DATADIR_Cache_i16DOTbin);
            phishAlertSetting.Icon32ImageBuffer = ReadBytes(ProductPathSymbolicName.DATADIR_Cache_i32DOTbin);

            return phishAlertSetting;
        }

        public void Write(PhishAlertSetting phishAlertSetting)
        {
            new StoreInDataDir(ProductPathSymbolicName.DATADIR_Cache_pasDOTbin).WriteString(JsonConvert.SerializeObject(phishAlertSetting.pabInitializeJsonStruct));

            WriteBytes(ProductPathSymbolicName.DATADIR_Cache_i16DOTbin, phishAlertSetting.Icon16ImageBuffer);
            WriteBytes(ProductPathSymbolicName.DATADIR_Cache_i32DOTbin, phishAlertSetting.Icon32ImageBuffer);
        }

        private static byte[] ReadBytes(ProductPathSymbolicName productPathSymbolicName)
        {
            var filePath = new ProductPaths().GetFilePath(productPathSymbolicName);
            return File.Exists(filePath) ? File.ReadAllBytes(filePath) : new byte[0];
        }

        private static void WriteBytes(ProductPathSymbolicName productPathSymbolicName, byte[] bytes)
        {
            var filePath = new ProductPaths().GetFilePath(productPathSymbolicName);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllBytes(filePath, bytes ?? new byte[0]);
        }
    }
}
