using System;
using System.Threading.Tasks;

namespace Evritra.Multimedia.Core {
    public sealed class AsyncLazy<T> : Lazy<Task<T>> {
        /// <summary>Initializes a new instance of the <see cref="AsyncLazy{T}"/> class.</summary>
        /// <param name="valueFactory">The delegate that is invoked to produce the lazily initialized value when it is needed.</param>
        public AsyncLazy(Func<T> valueFactory) :
            base(() => Task.Factory.StartNew(valueFactory)) { }
        /// <summary>Initializes a new instance of the <see cref="AsyncLazy{T}"/> class.</summary>
        /// <param name="taskFactory">The asynchronous delegate that is invoked on a background thread to produce the value when it is needed.</param>
        public AsyncLazy(Func<Task<T>> taskFactory) :
            base(() => Task.Factory.StartNew(() => taskFactory()).Unwrap()) { }
    }
}
