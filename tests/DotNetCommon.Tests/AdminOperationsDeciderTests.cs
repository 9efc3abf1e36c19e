using System.Reflection;
using DotNetCommon.AdminRightsFeatures;
using DotNetCommon.Tests.Stubs;
using DotNetCommon.ViewModel.Wizards;
using UacHelper;
using Xunit;

namespace DotNetCommon.Tests
{
    public class AdminOperationsDeciderTests
    {
        [Fact]
        public void NewCallbackReachesTheInProcessService()
        {
            new EngineStandIn(new string[0]).Install();
            var decider = new AdminOperationsDecider();
            var callback = new CallbackHandlerDummy();
            decider.CallbackInstance = callback;

            var service = (AdminOperationsService)decider.GetType().BaseType
                .GetField("operationsService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(decider);
            Assert.Same(callback, service.Callback);
        }
    }
}
