using JalraLia.NET.Common.Utils.Clases;
using Xunit;

namespace DotNetCommon.Tests
{
    public class RelayCommandTests
    {
        [Fact]
        public void CanExecuteAsksTheConditionEachTime()
        {
            var allowed = false;
            var command = new RelayCommand(() => { }, () => allowed);
            Assert.False(command.CanExecute(null));
            allowed = true;
            Assert.True(command.CanExecute(null));

            Assert.True(new RelayCommand(() => { }).CanExecute(null));
            var typed = new RelayCommand<string>(s => { }, s => s == "next");
            Assert.True(typed.CanExecute("next"));
            Assert.False(typed.CanExecute("back"));
        }
    }
}
