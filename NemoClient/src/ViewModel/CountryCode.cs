namespace NemoClient.ViewModel
{
    /// <summary>
    /// A country calling code for the phone-number fields, e.g. "+86" for China.
    /// </summary>
    public class CountryCode
    {
        public CountryCode()
        {
        }

        public CountryCode(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? Code : Code + " " + Name;
        }
    }
}
