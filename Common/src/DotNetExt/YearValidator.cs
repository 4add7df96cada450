namespace DotNetExt.DateTime
{
    public static class YearValidator
    {
        /// <summary>
        /// An unset timestamp reads as year 1 (DateTime.MinValue), a garbled one as some year far
        /// off; no timestamp of the product lies outside these years.
        /// </summary>
        public static bool IsValidYear(int year)
        {
            return year >= 2000 && year <= 2999;
        }
    }
}
