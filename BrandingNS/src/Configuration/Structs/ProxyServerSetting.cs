namespace Configuration.Structs
{
    /// <summary>
    /// Plain settings: nothing here checks that a name is given or that the port is in range.
    /// </summary>
    public class ProxyServerSetting
    {
        public bool Enabled { get; set; }

        public string ServerNameOrAddress { get; set; }

        public int TcpPort { get; set; }
    }
}
