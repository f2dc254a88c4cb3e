/*
 * Tracks an object's lifecycle and derives State on every read from three flags and a callback.
 * Deleted wins over Deleting, and Deleting wins over loaded. A loaded object reports Changed or
 * Unchanged from HasChangedCallback, and any other object is Created. The steps must run in the
 * order Loaded, Deleting, Deleted, and each throws ArgumentException if the previous one has not
 * happened. Of the flags, only IsDeleting raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IxveNor.Erp.Core {
    public class ObjectState : INotifyPropertyChanged {
        public enum States {
            Created,
            Unchanged,
            Changed,
            Deleting,
            Deleted
        }

        private bool _isDeleting;

        public ObjectState(Func<bool> hasChangedCallback) {
            HasChangedCallback = hasChangedCallback;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Func<bool> HasChangedCallback { get; }

        public States State {
            get {
                if (IsDeleted) {
                    return States.Deleted;
                }

                if (IsDeleting) {
                    return States.Deleting;
                }

                if (IsLoaded) {
                    // The callback runs on every read of State. For example, after Loaded(), a
                    // callback returning true yields Changed.
                    return HasChangedCallback() ? States.Changed : States.Unchanged;
                }

                return States.Created;
            }
        }

        
        public void Loaded() {
            IsLoaded = true;
        }

        public void Deleting() {
            if (!IsLoaded) {
                throw new ArgumentException("Can't set Deleting to true, while IsLoaded is false.");
            }
            IsDeleting = true;
        }

        public void Deleted() {
            if (!IsDeleting) {
                throw new ArgumentException("Can't set Deleted to true, while IsDeleting is false.");
            }
            IsDeleted = true;
        }

        private bool IsLoaded { get; set; }

        /// <summary>
        /// The public setter skips the IsLoaded check that Deleting() applies. It raises
        /// PropertyChanged even when the value does not change.
        /// </summary>
        public bool IsDeleting {
            get => _isDeleting;
            set {
                _isDeleting = value;
                OnPropertyChanged(nameof(IsDeleting));
            }
        }

        private bool IsDeleted { get; set; }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
