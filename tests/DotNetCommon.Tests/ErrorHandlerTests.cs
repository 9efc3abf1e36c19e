/*
 * Reads the message ErrorHandler builds for an error code through reflection on its private static
 * _errorMessage field. This works even though showing the dialog fails without a running
 * application. The field is cleared first so a message left from another test cannot pass for a
 * new one.
 */
using System;
using System.Reflection;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Localization;
using Xunit;

namespace DotNetCommon.Tests
{
    public class ErrorHandlerTests
    {
        /// <summary>
        /// Static field, so GetValue and SetValue take null as the instance.
        /// </summary>
        private static readonly FieldInfo Message =
            typeof(ErrorHandler).GetField("_errorMessage", BindingFlags.NonPublic | BindingFlags.Static);

        [Fact]
        public void MessageIsBuiltForTheCodeAndSuccessShowsNothing()
        {
            // Each localized string keeps a literal {0}. The expected output then shows which
            // strings are formatted with an argument and which are not.
            DTLocalization.StringProvider = id => "[" + id + " {0}]";
            Message.SetValue(null, null);

            Assert.Null(MessageFor(0));
            // Code 0 builds no message. 8198 joins two localized lines with "\n", and only the
            // second has its {0} filled, with "IDE". An unlisted code such as 9999 gets a generic
            // string with the number appended after a space.
            Assert.Equal("[4897 {0}]\n[8782 IDE]", MessageFor(8198));
            Assert.Equal("[4579 {0}] 9999", MessageFor(9999));
        }

        /// <summary>
        /// With no application here the dialog cannot be shown; the message is built before it.
        /// </summary>
        private static string MessageFor(int errorCode)
        {
            try
            {
                ErrorHandler.ProcessError(errorCode);
            }
            catch (Exception)
            {
            }
            return (string)Message.GetValue(null);
        }
    }
}
