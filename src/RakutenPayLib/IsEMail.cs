using System.Text.RegularExpressions;

namespace RakutenPayLib
{
    /// <summary>
    /// Checks the notice mail address before a mail is sent.
    /// </summary>
    public class IsEMail
    {
        public bool IsEmailValid(string address)
        {
            return !string.IsNullOrEmpty(address) && Regex.IsMatch(address, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
        }
    }
}
