/*
 * ValidationResult collects error and warning messages along with a success flag, and Validations
 * builds lists of check functions for bound input. Each check takes a value and returns an empty
 * string when it passes, or a localized message from the resources when it fails. Callers can
 * therefore run a list in order and treat any non-empty result as a failure. For example, the
 * required-and-length list first reports missing input and then input that is too short.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TALVEVO.TourManagerV3.Properties;


namespace TALVEVO.TourManagerV3.Helpers
{
    public class ValidationResult
    {
        public List<string> Errors;
        public bool Success;
        public List<string> Warnings;


        /// <summary>
        /// Starts out successful unless told otherwise. Adding errors does not change Success;
        /// callers clear it with SetFalse.
        /// </summary>
        public ValidationResult(bool success = true)
        {
            Errors = new List<string>();
            Warnings = new List<string>();
            Success = success;
        }


        public void SetFalse()
        {
            Success = false;
        }

        public void AddError(string err)
        {
            // Errors is a public field that callers can set to null, so the list is recreated
            // before adding.
            if (Errors == null)
            {
                Errors = new List<string>();
            }

            Errors.Add(err);
        }

        public void AddWarning(string w)
        {
            if (Warnings == null)
            {
                // Warnings is recreated for the same reason as Errors.
                Warnings = new List<string>();
            }

            Warnings.Add(w);
        }
    }

    public static class Validations
    {
        /// <summary>
        /// Null counts as too short. With minLength 5, "abcd" fails and "abcde" passes, and a
        /// minLength of 0 accepts every non-null string.
        /// </summary>
        public static bool IsValidLength(string s, int minLength)
        {
            if (s == null || s.Length < minLength)
            {
                return false;
            }

            return true;
        }

        public static IEnumerable<Func<string, string>> GetTitleValidations()
        {
            return new List<Func<string, string>>
            {
                GetLengthValidation(5)
            };
        }


        public static IEnumerable<Func<string, string>> GetRequiredAndMinimumLengthValidation(int minChars = 5)
        {
            return new List<Func<string, string>>
            {
                InputRequired,
                GetLengthValidation(minChars)
            };
        }

        private static Func<string, string> GetLengthValidation(int minChars)
        {
            // minChars is passed as the first format argument of the message resource.
            return s =>
                IsValidLength(s, minChars)
                    ? string.Empty
                    : string.Format(Resources.ErrorNotLongEnough, minChars);
        }

        /// <summary>
        /// Null and empty input fail, but whitespace-only text passes this check.
        /// </summary>
        private static string InputRequired(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return Resources.ValidationInputRequiredError;
            }

            return string.Empty;
        }

        /// <summary>
        /// Absent values pass, and present values must be absolute URIs, so a relative path such as
        /// "docs/a" is rejected.
        /// </summary>
        public static string IsUriWellFormedIfPresent(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            if (Uri.IsWellFormedUriString(s, UriKind.Absolute))
            {
                return string.Empty;
            }

            return Resources.ErrorUriNotWellformed;
        }

        public static IEnumerable<Func<string, string>> GetIsUriWellformedValidation()
        {
            return new List<Func<string, string>>
            {
                IsUriWellFormedIfPresent
            };
        }


        public static IEnumerable<Func<int?, string>> GetBetween0and100()
        {
            return new List<Func<int?, string>>
            {
                GreaterOrEqualZeroIfNotNull
            };
        }


        public static IEnumerable<Func<double?, string>> GetGreaterOrEqualZero()
        {
            return new List<Func<double?, string>>
            {
                GreaterOrEqualZero
            };
        }


        /// <summary>
        /// Checks the whole range 0 to 100 inclusive, not only the lower bound. For example, -1 and
        /// 101 fail, while null, 0 and 100 pass.
        /// </summary>
        public static string GreaterOrEqualZeroIfNotNull(int? s)
        {
            if (!s.HasValue)
            {
                return "";
            }

            if (s < 0 || s > 100)
            {
                return Resources.ErrorGreaterEqualZeroAndLessEqualHundred;
            }

            return "";
        }


        /// <summary>
        /// Null, 0 and 3.5 pass, while -0.5 fails. NaN also fails, because NaN &gt;= 0 is false.
        /// </summary>
        public static string GreaterOrEqualZero(double? s)
        {
            if (!s.HasValue)
            {
                return "";
            }

            if (s >= 0)
            {
                return "";
            }

            return Resources.ErrorGreaterEqualZero;
        }


        public static IEnumerable<Func<string, string>> GetDirectoryNeedsToExist()
        {
            return new List<Func<string, string>>
            {
                GetValidPath
            };
        }

        /// <summary>
        /// Directory.Exists returns false for null, empty, malformed or inaccessible paths, so all
        /// of these fail.
        /// </summary>
        public static string GetValidPath(string s)
        {
            if (!Directory.Exists(s))
            {
                return Resources.ErrorDirectoryNotExisting;
            }

            return "";
        }
    }
}
