/*
 * Converts identifiers to lower snake_case in one pass, using a small state machine that remembers
 * what kind of character came last to decide where an underscore goes. Spaces are dropped but mark
 * a word break, existing underscores are copied, and letters are lowered with the invariant
 * culture.
 */
using System.Text;

namespace EVBERO.CommissionEngine.Administration.Web.Helper
{
    /// <summary>
    /// Allows strings like:
    /// firstName
    /// FirstName
    /// First_Name
    /// _First_Name
    /// First_name
    /// FirstN
    /// First name
    /// TIMCorp
    /// 
    /// to be converterd into:
    /// first_name
    /// first_name
    /// first_name
    /// _first_name
    /// first_name
    /// first_n
    /// first_name
    /// tim_corp
    /// </summary>
    internal static class StringExtensions
    {
        public static string ToSnakeCase(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return s;
            }

            var stringBuilder = new StringBuilder();
            var state = SnakeCaseState.Start;

            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == ' ')
                {
                    // Leading spaces and spaces right after an underscore leave the state at
                    // Start, so they add no underscore: " name" becomes "name".
                    if (state != SnakeCaseState.Start)
                    {
                        state = SnakeCaseState.NewWord;
                    }
                }
                else if (char.IsUpper(s[i]))
                {
                    switch (state)
                    {
                        case SnakeCaseState.Upper:
                            var hasNext = (i + 1 < s.Length);
                            if (i > 0 && hasNext)
                            {
                                var nextChar = s[i + 1];
                                if (!char.IsUpper(nextChar) && nextChar != '_' && nextChar != ' ')
                                {
                                    stringBuilder.Append('_');
                                }
                            }
                            break;
                        case SnakeCaseState.Lower:
                        case SnakeCaseState.NewWord:
                            // A capital after a lowercase letter or a space starts a new word, so
                            // FirstN gives first_n.
                            stringBuilder.Append('_');
                            break;
                    }
                    stringBuilder.Append(char.ToLowerInvariant(s[i]));
                    state = SnakeCaseState.Upper;
                }
                else if (s[i] == '_')
                {
                    stringBuilder.Append('_');
                    // Resetting to Start keeps the next capital from adding a second underscore:
                    // First_Name gives first_name.
                    state = SnakeCaseState.Start;
                }
                else
                {
                    // Digits and other characters that are not capitals take this branch and count
                    // as lowercase.
                    if (state == SnakeCaseState.NewWord)
                    {
                        stringBuilder.Append('_');
                    }
                    stringBuilder.Append(s[i]);
                    state = SnakeCaseState.Lower;
                }
            }

            return stringBuilder.ToString();
        }

        private enum SnakeCaseState
        {
            Start,
            Lower,
            Upper,
            NewWord
        }
    }
}
