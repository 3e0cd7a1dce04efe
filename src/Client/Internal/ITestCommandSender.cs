/*
 * Contract for sending one TestCommand and getting back its TestCommandResponse, with the
 * cancellation token bounding how long the caller waits.
 */
using System;
using System.Threading;
using Tobii.EyeX.Integration.Framework.Internal;

namespace Tobii.EyeX.Integration.Framework.Client.Internal
{
    interface ITestCommandSender : IDisposable
    {
        TestCommandResponse SendCommand(TestCommand command, CancellationToken cancellationToken);
    }
}
