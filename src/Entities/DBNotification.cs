/*
 * A persistable row that holds the notification for a single recipient, plus a change flag and a
 * deleted flag. The public setters check string lengths against fixed limits and throw
 * ArgumentOutOfRangeException for longer values. They set the change flag only when the new value
 * differs, and nothing in this class clears the flag once set. The internal underscore-prefixed
 * properties read and write the same fields with no checks and no change tracking. Equality and
 * hashing rest on Id alone.
 */
using System;
using NhbBusiness;

namespace BELSAVEL.Emotion.Fmks.Notifications.Entities
{
    /// <summary>
    /// Definición de la clase DBNotification.
    /// </summary>
    [Serializable()]
    public class DBNotification : BaseObject
    {
        /// <summary>
        /// Set by any public setter that changes a value and by MarkAsDeleted; nothing here resets
        /// it to false.
        /// </summary>
        private bool _isChanged;
        /// <summary>
        /// Only MarkAsDeleted sets this.
        /// </summary>
        private bool _isDeleted;
        private System.String _business_type;
        private System.DateTime _creation_date;
        private System.String _message;
        /// <summary>
        /// Recipient id, zero after construction.
        /// </summary>
        private System.Int32 _recipient;
        private System.String _sender;
        private System.String _subject;
        private System.DateTime _expiration_date;
        /// <summary>
        /// The sole identity used by Equals and GetHashCode; it stays Guid.Empty until assigned.
        /// </summary>
        private System.Guid _id;

        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="DBNotification"/>.
        /// </summary>
        public DBNotification()
        {
            // Start values are empty strings, DateTime.MinValue and Guid.Empty, so a new instance
            // has no null string fields.
            _business_type = System.String.Empty;
            _creation_date = System.DateTime.MinValue;
            _message = System.String.Empty;
            _recipient = 0;
            _sender = System.String.Empty;
            _subject = System.String.Empty;
            _expiration_date = System.DateTime.MinValue;
            _id = System.Guid.Empty;
        }

        /// <summary>
        /// These internal accessors skip the length checks and never touch the change flag, so
        /// writes through them leave IsChanged as it was.
        /// </summary>
        internal virtual System.String _BusinessType
        {
            get
            {
                return _business_type;
            }
            set
            {
                _business_type = value;
            }
        }

        internal virtual System.DateTime _CreationDate
        {
            get
            {
                return _creation_date;
            }
            set
            {
                _creation_date = value;
            }
        }

        internal virtual System.String _Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }

        internal virtual System.Int32 _Recipient
        {
            get
            {
                return _recipient;
            }
            set
            {
                _recipient = value;
            }
        }

        internal virtual System.String _Sender
        {
            get
            {
                return _sender;
            }
            set
            {
                _sender = value;
            }
        }

        internal virtual System.String _Subject
        {
            get
            {
                return _subject;
            }
            set
            {
                _subject = value;
            }
        }

        internal virtual System.DateTime _ExpirationDate
        {
            get
            {
                return _expiration_date;
            }
            set
            {
                _expiration_date = value;
            }
        }

        internal virtual System.Guid _Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public virtual System.String BusinessType
        {
            get
            {
                return _business_type;
            }
            set
            {
                // Null passes this check. A value of 51 or more characters throws before anything
                // is stored, so the old value and the change flag stay as they were.
                if (value != null) 
                   if (value.Length > 50)
						throw new ArgumentOutOfRangeException("Invalid value for BusinessType", value, value);
                 // The flag is OR-ed in. Setting "A" twice marks a change only the first time, and
                 // setting the old value back later does not clear the flag.
                 _isChanged |= this._business_type != value; _business_type = value;
            }
        }

        public virtual System.DateTime CreationDate
        {
            get
            {
                return _creation_date;
            }
            set
            {
                _isChanged |= this._creation_date != value; _creation_date = value;
            }
        }

        public virtual System.String Message
        {
            get
            {
                return _message;
            }
            set
            {
                // The limit here is 500 characters, so a 501-character message throws.
                if (value != null) 
                   if (value.Length > 500)
						throw new ArgumentOutOfRangeException("Invalid value for Message", value, value);
                 _isChanged |= this._message != value; _message = value;
            }
        }

        public virtual System.Int32 Recipient
        {
            get
            {
                return _recipient;
            }
            set
            {
                // Recipient and the two date setters have no range checks: any value is accepted
                // and only compared for change.
                _isChanged |= this._recipient != value; _recipient = value;
            }
        }

        public virtual System.String Sender
        {
            get
            {
                return _sender;
            }
            set
            {
                if (value != null) 
                   if (value.Length > 50)
						throw new ArgumentOutOfRangeException("Invalid value for Sender", value, value);
                 _isChanged |= this._sender != value; _sender = value;
            }
        }

        public virtual System.String Subject
        {
            get
            {
                return _subject;
            }
            set
            {
                // The limit is 50 characters here. A subject of 51 to 150 characters passes
                // Notification validation but throws when copied into this property.
                if (value != null) 
                   if (value.Length > 50)
						throw new ArgumentOutOfRangeException("Invalid value for Subject", value, value);
                 _isChanged |= this._subject != value; _subject = value;
            }
        }

        public virtual System.DateTime ExpirationDate
        {
            get
            {
                return _expiration_date;
            }
            set
            {
                _isChanged |= this._expiration_date != value; _expiration_date = value;
            }
        }

        [Identifier]
        public virtual System.Guid Id
        {
            get
            {
                return _id;
            }
            set
            {
                _isChanged |= this._id != value; _id = value;
            }
        }

        /// <summary>
        /// Indica si el objeto cambió.
        /// </summary>
        public virtual bool IsChanged { get { return this._isChanged; } }

        /// <summary>
        /// Indica si el objeto fue eliminado.
        /// </summary>
        public virtual bool IsDeleted { get { return this._isDeleted; } }

        /// <summary>
        /// Marca el objeto como eliminado.
        /// </summary>
        public virtual void MarkAsDeleted() {
            // Deleting also counts as a change, so IsChanged becomes true as well.
            _isDeleted = true; _isChanged = true;
        }

        /// <summary>
        /// Devuelve un valor que indica si dos objetos son iguales.
        /// </summary>
        /// <param name="obj">Objeto a comparar.</param>
        /// <returns>true si las objetos son iguales, en caso contrario false.</returns>
        public override bool Equals(object obj)
        {
            // The same reference is equal at once. Otherwise the runtime types must match exactly,
            // so an instance of a subclass never equals a DBNotification.
            if (object.ReferenceEquals(this, obj)) return true;
            if (obj == null || obj.GetType() != GetType()) return false;
            DBNotification aux = (DBNotification)obj;
            // Only Id is compared, so two new objects that both still hold Guid.Empty are equal.
            return aux != null ? this._id == aux.Id : false;
        }

        /// <summary>
        /// Calcula el código hash del objeto actual.
        /// </summary>
        /// <returns>Entero con el resultado del código hash.</returns>
        public override Int32 GetHashCode()
        {
            int hash = 57;
            // The hash works out to 27 * 57 = 1539 times the Guid hash, wrapping on overflow in
            // the default unchecked context. Equal Ids give equal hashes, as Equals requires.
            hash = 27 * hash * this._id.GetHashCode();
            return hash;
        }
    }
}
