namespace Configuration.Structs
{
    /// <summary>
    /// What the update server is asked about: the product and the packages installed of it. The
    /// member names are the JSON names.
    /// </summary>
    public class UpdateRequest
    {
        public string identifier;

        public string semver;

        public installed_package[] installed_packages;
    }

    public class installed_package
    {
        public string name;

        public string semver;

        public string channel;
    }
}
