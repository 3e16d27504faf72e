/*
 * NUnit tests for the Compellent connection step. Before each test the shared dependency container
 * is rebuilt, and the controller, service and state manager are resolved from it. The collection
 * type is set to Compellent. One test runs the controller's GoNext on a local DSS archive and
 * expects a run to be submitted. The other test checks that the service constructor rejects a null
 * argument for each of its two parameters.
 */
using SeltaRio;
using SeltaRio.Controllers.Windows.Collectors.Compellent;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Compellent;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using SeltaRio.Utility.Settings;
using GartaTro.Collector.Common.Helper;
using NUnit.Framework;
using System;
using System.IO;

namespace SeltaRioTest.Collectors.GoNextTests
{
    [TestFixture]
    public class CompellentConnectionServiceTests
    {
        private CompellentConnectionController _controller;
        private CompellentConnectionService _service;
        private IStateManager _stateManager;

        [SetUp]
        public void BeforeAll()
        {
            // NUnit runs a [SetUp] method before every test, despite the name BeforeAll, so each
            // test starts from a freshly initialised container.
            TestMethodDependencyInjection.BeforeAll();
            _controller = TestMethodDependencyInjection.GetFromServiceLocatorPrivateOnly<CompellentConnectionController>();
            _service = TestMethodDependencyInjection.GetFromServiceLocatorPrivateOnly<CompellentConnectionService>();
            // The collection type is global settings state, so it is set here for the controller
            // and service calls made later in the tests.
            AppRunner.Settings.CurrentCollectionType = CollectionType.Compellent;
            _stateManager = TestMethodDependencyInjection.GetFromServiceLocatorPrivateOnly<IStateManager>();
        }

        [Test]
        public void Should_CollectAllRequiredFiles()
        {
           
            string LegacyDssFilePath = @"C:\Users\collector.user\Desktop\LegacyDssFiles\compellent_dsscli15_200_252110.zip";
            // When the archive is absent, Assume.That marks the test inconclusive instead of
            // failing it, so the null check below is only reached with a real file.
            Assume.That(File.Exists(LegacyDssFilePath), "Legacy DSS archive is not present on this machine.");
            GoNextResult goNextResult = null;
            if (File.Exists(LegacyDssFilePath))
            {
                // GoNext is given the archive path directly, and the test then reads SubmitRun
                // from the returned result.
                goNextResult = _controller.GoNext(LegacyDssFilePath);
            }
            Assert.True(goNextResult.SubmitRun);
        }

        [Test]
        public void TestMissingStateManagerArgument()
        {
            // The constructor checks controller first and then stateManager, so each call nulls
            // just one argument and expects that argument's name in ParamName.
            Assert.That(
                () => new CompellentConnectionService(_controller, null),
                Throws.TypeOf<ArgumentNullException>().With.Property("ParamName").EqualTo("stateManager"),
                "Passing in null stateManager should throw"
            );

            Assert.That(
                () => new CompellentConnectionService(null, _stateManager),
                Throws.TypeOf<ArgumentNullException>().With.Property("ParamName").EqualTo("controller"),
                "Passing in null controller should throw"
            );
        }
    }
}
