using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

using Dalrivex.Graphics.Internal;
using IfwPath = agg.path_storage;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {
    /// <summary>
    /// Represents the collection of <see cref="PathPoint"/>.
    /// </summary>
    [Serializable]
    public partial class PathPointCollection: IEnumerable<PathPoint> {
        /// <summary>
        /// The collection keeps no copy of the points and reads the path's native storage on each
        /// call, so it always reflects the current path.
        /// </summary>
        private Path _path;

        public PathPointCollection(Path path) {
            _path = path;
        }

        /// <summary>
        /// Gets the number of points in the current <see cref="PathPointCollection"/>.
        /// </summary>
        public virtual int Count {
            get {
                unsafe
                {
                    // The storage pointer is fetched again on every read because the path may have
                    // changed since the last call.
                    IfwPath* ifw = _path.GetPathStorage();

                    // The native count is cast to int; a count above int.MaxValue would wrap to a
                    // negative number.
                    return (int)Meta.ifwPathGetPointCount(ifw);
                }
            }
        }
        
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator2();
        }

        #region IEnumerable<PathPoint> Members

        /// <summary>
        /// Returns an enumerator that can iterate through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator"/>.
        /// </returns>
        public virtual IEnumerator GetEnumerator2() {
            return new PathPointCollection.Enumerator(this);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator{PathPoint}"/>.
        /// </returns>
        public virtual IEnumerator<PathPoint> GetEnumerator() {
            return new PathPointCollection.Enumerator(this);
        }

        #endregion

        /// <summary>
        /// The enumerator holds an index only, not a snapshot, so points added or removed during
        /// enumeration change what it yields.
        /// </summary>
        private class Enumerator : IEnumerator<PathPoint> {
            private int _index;
            private PathPointCollection _collection;

            internal Enumerator(PathPointCollection collection) {
                _collection = collection;
                // Minus one places the enumerator before the first point, so Current must not be
                // read until MoveNext has returned true.
                _index = -1;
            }

            private void Cleanup() {
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            /// <returns>
            /// True if the enumerator was successfully advanced to the next element;
            ///  False if the enumerator has passed the end of the collection.
            /// </returns>
            public virtual bool MoveNext() {
                // Count is read again on each step; with an empty path it is zero, so the first
                // call returns false.
                if (_index < _collection.Count - 1) {
                    _index++;
                    return true;
                } else {
                    return false;
                }
            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            public virtual void Reset() {
                _index = -1;
            }

            /// <summary>
            /// Gets the current element in the collection.
            /// </summary>
            public virtual PathPoint Current {
                get {
                    // Reading Current before MoveNext or after the end passes an out-of-range
                    // index to the collection's indexer.
                    return _collection[_index];
                }
            }
            object IEnumerator.Current {
                get {
                    return _collection[_index];
                }
            }
            
            /// <summary>
            /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
            /// </summary>
            /// <param name="disposing">
            /// True if called by IDisposable.Dispose and false if called by Object.Finalize.
            /// </param>
            /// <remarks>
            /// IDisposable.Dispose is an explicit method for deterministic release of unmanaged resources implemented 
            /// by calling the protected Dispose
            /// method with true during a call to Dispose. 
            /// Object.Finalize is an implicit method for garbage collection of unmanaged resources implemented by 
            /// calling the protected Dispose method with false during a call to Finalize. 
            /// </remarks>
            protected virtual void Dispose(bool disposing) {
                // Cleanup has nothing to release, so disposing is only bookkeeping; the Debug.Fail
                // branch exists only for a finalizer path.
                if (disposing) {
                    Cleanup();
                } else {
                    Debug.Fail("Object must be disposed. Use dispose disposable objects.");
                }
            }

            /// <summary>
            /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
            /// </summary>
            /// <remarks>
            /// The Dispose method must be called by the user. Use dispose disposable objects. Take a look at the
            /// C# 'using' keyword or Visual Basic.NET 'Using' keyword for an easy to use Dispose() pattern.
            /// </remarks>
            public void Dispose() {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
