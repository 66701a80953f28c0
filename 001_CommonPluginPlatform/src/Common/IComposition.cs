/*
 * Generic contract in which Compose builds a set of items, Decompose tears it down, and
 * ComposedItems exposes the result.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition;

namespace Common.Plugin.Platform.Common
{
    public interface IComposition<T>
    {
        void Compose();
        void Decompose();
        IEnumerable<T> ComposedItems { get; set; }
    }
}
