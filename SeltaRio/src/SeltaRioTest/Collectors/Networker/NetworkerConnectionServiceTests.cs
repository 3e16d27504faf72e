/*
 * NUnit tests for the Networker file-validation step. Before each test the shared dependency
 * container is rebuilt, the controller, service and state manager are resolved, and the collection
 * type is set to Networker. One test resolves the Networker connection view through the
 * controller's view-model locator and checks that the browse button's first inline has text. The
 * other test checks that the service constructor throws ArgumentNullException naming the parameter
 * that was passed as null.
 */
using SeltaRio;
using SeltaRio.Controllers.Windows.Collectors.Networker;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Networker;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using SeltaRio.Utility.Settings;
using NetworkerConnectionPage = SeltaRio.Controls.Windows.Collectors._FileValidation;
using GartaTro.Collector.Common.Helper;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Documents;

namespace SeltaRioTest.Collectors.Networker
{
    [TestFixture]
    public class NetworkerConnectionServiceTests
    {
        private NetworkerConnectionController _controller;
        private NetworkerConnectionService _service;
        private IStateManager _stateManager;
        private const string TestInputFolder = "TestInputFiles";
        private IEnumerable<string> _testFileList;

        [SetUp]
        public void BeforeAll()
        {
            _testFileList = new List<string>()
            {
                "nwquick_nsradmin.out",
                "nwquick_mminfojobs.out"
            };
            // This runs per test because [SetUp] executes before each test, so every test sees a
            // fresh controller, service and state manager.
            TestMethodDependencyInjection.BeforeAll();
            _controller = TestMethodDependencyInjection.GetFromServiceLocatorPrivateOnly<NetworkerConnectionController>();
            _service = TestMethodDependencyInjection.GetFromServiceLocatorPrivateOnly<NetworkerConnectionService>();
            AppRunner.Settings.CurrentCollectionType = CollectionType.Networker;
            _stateManager = TestMethodDependencyInjection.GetFromServiceLocatorPrivateOnly<IStateManager>();
        }

        [Test]
        public void GetFilesButtonLocation()
        {
            PageLister pageLister = new PageLister();
            // The view is looked up by the page key from PageLister and cast to the
            // file-validation control aliased as NetworkerConnectionPage; a different control type
            // would make the cast throw.
            NetworkerConnectionPage page = (NetworkerConnectionPage)_controller.ViewModelLocator.GetView(pageLister.NetworkerConnection);
            // The cast to Run assumes the button's first inline is a text run; any other inline
            // type throws InvalidCastException.
            Run browseButton = (Run)page.InlineBrowseFilesButton.Inlines.FirstInline;

            Assert.IsNotEmpty(browseButton.Text);
        }

        [Test]
        public void TestMissingStateManagerArgument()
        {
            // Each call nulls a single argument, and the expected ParamName must match the nameof
            // value passed to Enforce.NotNull in the constructor.
            Assert.That(
                () => new NetworkerConnectionService(_controller, null),
                Throws.TypeOf<ArgumentNullException>().With.Property("ParamName").EqualTo("stateManager"),
                "Passing in null stateManager should throw"
            );

            Assert.That(
                () => new NetworkerConnectionService(null, _stateManager),
                Throws.TypeOf<ArgumentNullException>().With.Property("ParamName").EqualTo("controller"),
                "Passing in null controller should throw"
            );

         
        }
    }
}
