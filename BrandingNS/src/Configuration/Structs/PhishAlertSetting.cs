namespace Configuration.Structs
{
    /// <summary>
    /// The settings the add-in works with: pab_initialize's answer and the two ribbon icons it
    /// names, empty until they are fetched.
    /// </summary>
    public class PhishAlertSetting
    {
        public PabInitializeJsonStruct pabInitializeJsonStruct;

        public byte[] Icon16ImageBuffer = new byte[0];

        public byte[] Icon32ImageBuffer = new byte[0];

        public PhishAlertSetting(PabInitializeJsonStruct pabInitializeJsonStruct)
        {
            this.pabInitializeJsonStruct = pabInitializeJsonStruct;
        }
    }
}
