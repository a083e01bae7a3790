/*
 * Declares recording an error message filled from named parameters.
 */
using System.Collections.Generic;

namespace Talbelor.Utilities
{
    public interface IErrorHandler
    {
        void AppendError(string errorMessage, Dictionary<string, string> parameters);
    }
}
