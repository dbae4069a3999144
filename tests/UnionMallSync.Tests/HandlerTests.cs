/*
 * Checks how a request travels a chain of Handler subclasses. HandleRequest matches the site and
 * object to a handler's class name, directly or through an alias, and hands an unmatched request
 * to the successor set by SetSuccessor. On a match it calls the named method and reports through
 * the log callback, which the tests collect in logged.
 */
using System;
using System.Collections.Generic;
using UnionMallSync;
using Xunit;

namespace UnionMallSync.Tests
{
    // Handlers of the chain under test: their class names are what HandleRequest matches.
    public class TestSiteProduct : Handler
    {
        /// <summary>
        /// Records each call so a test can see which overload ran and with what argument.
        /// </summary>
        public List<string> Calls = new List<string>();
        public void Sync() { Calls.Add("Sync()"); }
        public void Sync(string para) { Calls.Add("Sync(" + para + ")"); }
        public void Ping() { Calls.Add("Ping()"); }
        public void Fail(string para) { throw new InvalidOperationException("broken " + para); }
    }

    public class SuNingOSOrder : Handler
    {
        public bool Called;
        public void Get() { Called = true; }
    }

    public class SELVONIXOnSale : Handler
    {
        public bool Called;
        public void Get() { Called = true; }
    }

    public class HandlerTests
    {
        private readonly List<ProcessArgs> logged = new List<ProcessArgs>();

        /// <summary>
        /// xUnit builds a new HandlerTests for each test, so logged starts empty in every test.
        /// </summary>
        private void OnLog(object sender, ProcessArgs e) { logged.Add(e); }

        [Fact]
        public void RequestGoesDownTheChainToTheClassOfSiteAndObject()
        {
            SuNingOSOrder head = new SuNingOSOrder();
            TestSiteProduct product = new TestSiteProduct();
            head.SetSuccessor(product);
            Guid seq = Guid.NewGuid();

            // The head does not match TestSite/Product, so the request goes to its successor, and
            // a non-empty para picks Sync(string).
            Assert.True(head.HandleRequest(seq, "TestSite", "Product", "Sync", "A01", OnLog));
            // Matching ignores case, and an empty para calls the overload that takes no parameter.
            Assert.True(head.HandleRequest(seq, "testsite", "PRODUCT", "Ping", "", OnLog));

            Assert.Equal(new[] { "Sync(A01)", "Ping()" }, product.Calls);
            Assert.False(head.Called);
            Assert.Contains(logged, l => l.ExecuteSequence == seq && l.ProcessMessage.Contains("TestSiteProduct.Sync(A01)"));
        }

        [Fact]
        public void AliasesMapSiteAndObjectOntoOtherClasses()
        {
            SuNingOSOrder suning = new SuNingOSOrder();
            SELVONIXOnSale jdbsx = new SELVONIXOnSale();
            suning.SetSuccessor(jdbsx);

            Assert.True(suning.HandleRequest(Guid.NewGuid(), "SuNing", "Order", "Get", "", OnLog));
            Assert.True(suning.HandleRequest(Guid.NewGuid(), "JDBSX", "OnSale", "Get", "", OnLog));
            Assert.True(suning.Called);
            Assert.True(jdbsx.Called);
        }

        [Fact]
        public void ThrowingOrMissingMethodGivesFalseAndLogsTheError()
        {
            TestSiteProduct product = new TestSiteProduct();

            // The exception thrown by Fail gives false and a log entry with status F that carries
            // its message.
            Assert.False(product.HandleRequest(Guid.NewGuid(), "TestSite", "Product", "Fail", "X", OnLog));
            Assert.Contains(logged, l => l.Status == "F" && l.ProcessMessage.Contains("broken X"));
            Assert.False(product.HandleRequest(Guid.NewGuid(), "TestSite", "Product", "NoSuchMethod", "", OnLog));
        }

        [Fact]
        public void NoMatchingHandlerGivesTrue()
        {
            TestSiteProduct product = new TestSiteProduct();
            // True only means nothing failed; here no handler took the request.
            Assert.True(product.HandleRequest(Guid.NewGuid(), "Other", "Order", "Sync", "", OnLog));
            Assert.Empty(product.Calls);
        }
    }
}
