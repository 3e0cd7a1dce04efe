using System;

namespace Tobii.EyeX.Integration.Framework {
    /// <summary>
    /// Represents errors that occur during integration.
    /// </summary>
    public class IntegrationException : Exception {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntegrationException"/> class.
        /// </summary>
        /// <param name="result">The error result</param>
        public IntegrationException(Result result) {
            // Test modules throw this so the command messenger can report a specific result to the
            // client instead of a generic error.
            Result = result;
        }

        /// <summary>
        /// Gets the unsuccessful result
        /// </summary>
        public Result Result { get; private set; }
    }
}
