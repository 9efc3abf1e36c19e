using System.Collections.Generic;
using JalraLia.NET.Common.Localization;
using Xunit;

namespace DotNetCommon.Tests
{
    public class LocalizableTests
    {
        [Fact]
        public void TextFollowsTheLanguageWithItsPlaceholderFilled()
        {
            DTLocalization.StringProvider = id => "There are %li errors.";
            var text = new Localizable(7) { FormatString = "$0" };
            var empty = new Localizable(0);
            Assert.Equal("There are $0 errors.", text.Value);

            var raised = new List<string>();
            text.PropertyChanged += (s, e) => raised.Add("text " + e.PropertyName);
            empty.PropertyChanged += (s, e) => raised.Add("empty " + e.PropertyName);
            DTLocalization.StringProvider = id => "Es gibt {0} Fehler.";
            TranslationManager.Instance.OnLanguageChanged();

            Assert.Equal(new[] { "text Value" }, raised);
            Assert.Equal("Es gibt $0 Fehler.", text.Value);
        }
    }
}
