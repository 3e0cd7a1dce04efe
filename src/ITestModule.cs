/*
 * Contract a testable component implements: it is addressed by TestModuleId, clicks named items
 * and reports an item's state as a string.
 */
using System;

namespace Tobii.EyeX.Integration.Framework
{
    // ReSharper disable once InconsistentNaming
    public interface ITestModule : IDisposable
    {
        void ClickItem(string item);
        string GetTestModuleState(string item);
        string TestModuleId { get; }
    }
}
