/*
 * String utilities: two methods that build upper-case initials from up to two name parts, and one
 * that cuts a string to a maximum length.
 */
using System;

namespace EldaTia.App.Core.Helpers
{
    public class StringHelper
    {
        public static string GetClienteInitials(string name, string secondName)
        {
            string inicijali = "";

            // Null or empty parts are skipped, so ("alpha", null) gives A and two empty parts give
            // an empty string; ToUpper uses the current culture, which SetCulture can change.
            if (!string.IsNullOrEmpty(name) && name.Length > 0)
            {
                inicijali = inicijali + name.Substring(0, 1);
            }

            if (!string.IsNullOrEmpty(secondName) && secondName.Length > 0)
            {
                inicijali = inicijali + secondName.Substring(0, 1);
            }
            return inicijali.ToUpper();
        }

        /// <summary>
        /// Same logic as GetClienteInitials: ("alpha", "beta") gives AB.
        /// </summary>
        public static string GetInitials(string firstName, string lastName)
        {
            string inicijali = "";

            if (!string.IsNullOrEmpty(firstName) && firstName.Length > 0)
            {
                inicijali = inicijali + firstName.Substring(0, 1);
            }
            if (!string.IsNullOrEmpty(lastName) && lastName.Length > 0)
            {
                inicijali = inicijali + lastName.Substring(0, 1);
            }

            return inicijali.ToUpper();
        }

        public static string Truncate(string value, int maxLength)
        {
            // Null or empty input returns an empty string, never null.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // With maxLength 5, abcdefgh becomes abcde; for a non-empty value a negative maxLength
            // makes Substring throw ArgumentOutOfRangeException.
            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }
            else
            {
                return value;
            }
        }
    }
}
