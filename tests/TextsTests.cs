/*
 * Invokes the private Pick through reflection under one UI culture after another and compares the
 * returned column with an expected table, then restores the thread's culture. It then reads the
 * private L and All fields to check that T returns the entry in L's column and that F fills
 * placeholders in order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Xunit;

namespace RalveVel.Tests
{
    public sealed class TextsTests
    {
        /// <summary>A culture that reports any language code, such as "tl", which Mono does not know.</summary>
        private sealed class Language : CultureInfo
        {
            private readonly string _code;
            /// <summary>
            /// Passing an empty name gives the invariant culture; only the two-letter code is
            /// overridden, so Pick sees "tl" where Mono has no such culture.
            /// </summary>
            public Language(string code) : base("") { _code = code; }
            public override string TwoLetterISOLanguageName { get { return _code; } }
        }

        [Fact]
        public void PicksTheColumnOfTheUiLanguage()
        {
            // Texts reads the language once, whichever test comes first, so the mapping is checked
            // through Pick itself, and T against the column that Texts read.
            MethodInfo pick = typeof(Texts).GetMethod("Pick", BindingFlags.NonPublic | BindingFlags.Static);
            var cultures = new[] { new CultureInfo("en-US"), new CultureInfo("bg-BG"), new CultureInfo("zh-CN"),
                new CultureInfo("zh-TW"), new CultureInfo("pt-BR"), new CultureInfo("pt-PT"), new CultureInfo("fil-PH"),
                new Language("tl"), new CultureInfo("tr-TR"), new CultureInfo("de-DE"), CultureInfo.InvariantCulture };
            // One expected column per culture in the same order: zh-CN and zh-TW both give 3,
            // pt-BR and pt-PT both 9, fil-PH and "tl" both 8, while de-DE and the invariant
            // culture fall back to 0 like en-US.
            int[] columns = { 0, 1, 3, 3, 9, 9, 8, 8, 11, 0, 0 };
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                for (int i = 0; i < cultures.Length; i++)
                {
                    Thread.CurrentThread.CurrentUICulture = cultures[i];
                    Assert.Equal(columns[i], (int)pick.Invoke(null, null));
                }
            }
            finally
            {
                // Restored in finally so later tests see the culture the thread had before, even
                // when an assertion fails.
                Thread.CurrentThread.CurrentUICulture = before;
            }

            int l = (int)typeof(Texts).GetField("L", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var all = (Dictionary<string, string[]>)typeof(Texts).GetField("All", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(all["b.close"][l], Texts.T("b.close"));
            // A key that is not in the table comes back unchanged.
            Assert.Equal("no.such.key", Texts.T("no.such.key"));
            // The expected text swaps the placeholders by hand, so F must put its first argument
            // in {0} and its second, 12, in {1}.
            Assert.Equal(Texts.T("e.disk").Replace("{0}", "C:").Replace("{1}", "12"), Texts.F("e.disk", "C:", 12));
        }
    }
}
