using System;
using System.Reflection;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Localization;
using Xunit;

namespace DotNetCommon.Tests
{
    public class ErrorHandlerTests
    {
        [Fact]
        public void MessageIsBuiltForTheCodeAndSuccessShowsNothing()
        {
            DTLocalization.StringProvider = id => "[" + id + " {0}]";
            var message = typeof(ErrorHandler).GetField("_errorMessage", BindingFlags.NonPublic | BindingFlags.Static);
            message.SetValue(null, null);

            ErrorHandler.ProcessError(0);
            Assert.Null(message.GetValue(null));

            // With no application here the dialog cannot be shown; the message is built before it.
            Assert.ThrowsAny<Exception>(() => ErrorHandler.ProcessError(8198));
            Assert.Equal("[4897 {0}]\n[8782 IDE]", message.GetValue(null));
            Assert.ThrowsAny<Exception>(() => ErrorHandler.ProcessError(9999));
            Assert.Equal("[4579 {0}] 9999", message.GetValue(null));
        }
    }
}
