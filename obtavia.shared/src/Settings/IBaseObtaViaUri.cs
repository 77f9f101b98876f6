/*
 * Declares a contract exposing a read-only base URI value.
 */
using System;

namespace obtavia.shared.Settings
{
    public interface IBaseObtaViaUri
    {
        Uri BaseObtaViaUriValue { get; }
    }
}
