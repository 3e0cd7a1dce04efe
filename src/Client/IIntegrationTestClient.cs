/*
 * Contract for the test-side client. It adds test modules and sends them click and state commands
 * by module id and item name, each returning a TestCommandResponse; the timeout property bounds
 * how long to wait for a reply.
 */
using System;
using Tobii.EyeX.Integration.Framework.Internal;

namespace Tobii.EyeX.Integration.Framework.Client
{
    // ReSharper disable once InconsistentNaming
    public interface IIntegrationTestClient : IDisposable
    {
        int TimeoutMilliSecondsToWaitForResponse { get; set; }

        TestCommandResponse TryAddTestModule( string testModuleId );
        TestCommandResponse TryClickOnItem( string testModuleId, string itemName );
        TestCommandResponse TryGetTestModuleState(string testModuleId, string itemName);
    }   
}
