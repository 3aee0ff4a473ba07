using System;
using System.Runtime.Serialization;

namespace Calnovik.Shared.Licensing
{
    /// <summary> The possible faults of a product key. </summary>
    public enum ProductKeyFault
    {
        /// <summary> The key was not generated. </summary>
        KeyNotGenerated = 0,

        /// <summary> The key provided is not valid. </summary>
        InvalidProductKey,

        /// <summary> The key provided has an invalid length. </summary>
        InvalidProductKeyLength,

        /// <summary> The key provided is invalid (issued/expired dates mismatch). </summary>
        DatesMismatch,

        /// <summary> The key provided is invalid (product key mismatch). </summary>
        ProductKeyMismatch,

        /// <summary> The product key is valid but inactive. </summary>
        InactiveProductKey,

        /// <summary> The product key is not registered. </summary>
        UnregisteredProductKey,

        /// <summary> The key has already been activated the maximum number of allowed times. </summary>
        KeyActivationsExceeded,

        /// <summary> The key activation on this machine exceeds the allowed number of activations. </summary>
        KeyActivationsOnSameMachineExceeded
    }

    /// <summary> Encapsulates information about a product key exception. </summary>
    [Serializable]
    public class ProductKeyException : Exception
    {
        /// <summary> Initializes a new instance of the <see cref="ProductKeyException" /> class. </summary>
        public ProductKeyException()
        {
        }

        /// <summary> Initializes a new instance of the <see cref="ProductKeyException" /> class. </summary>
        /// <param name="fault"> The fault. </param>
        public ProductKeyException(ProductKeyFault fault)
        {
            // Constructors without a fault parameter leave Fault at KeyNotGenerated, its zero
            // value.
            this.Fault = fault;
        }

        /// <summary> Initializes a new instance of the <see cref="ProductKeyException" /> class. </summary>
        /// <param name="message"> The message to display to the user. </param>
        public ProductKeyException(string message) : base(message)
        {
        }

        /// <summary> Initializes a new instance of the <see cref="ProductKeyException" /> class. </summary>
        /// <param name="fault"> The fault. </param>
        /// <param name="message"> The message to display to the user. </param>
        public ProductKeyException(ProductKeyFault fault, string message) : base(message)
        {
            // Fault is get-only, so a constructor is the only place where it can be set.
            this.Fault = fault;
        }

        /// <summary> Initializes a new instance of the <see cref="ProductKeyException" /> class. </summary>
        /// <param name="message"> The message to display to the user. </param>
        /// <param name="inner"> The inner exception. </param>
        public ProductKeyException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary> Initializes a new instance of the <see cref="ProductKeyException" /> class. </summary>
        /// <param name="fault"> The fault. </param>
        /// <param name="message"> The message to display to the user. </param>
        /// <param name="inner"> The inner exception. </param>
        public ProductKeyException(ProductKeyFault fault, string message, Exception inner) : base(message, inner)
        {
            this.Fault = fault;
        }

        /// <summary> Initializes a new instance of the <see cref="ProductKeyException"/> class. </summary>
        /// <param name="info"> The object that holds the serialized object data. </param>
        /// <param name="context"> The contextual information about the source or destination. </param>
        protected ProductKeyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary> Gets the fault. </summary>
        public ProductKeyFault Fault { get; }
    }
}
