using System.Collections.Generic;

namespace PelnoRio.Core.Models.API
{
    /// <summary>
    /// Presence is judged against default values, so data of 0, false or null counts as absent. An
    /// int response of 0 gives HasData false and IsOk false. A response carrying both data and an
    /// error is not Ok.
    /// </summary>
    [MvvmCross.Preserve (AllMembers = true)]
    public class ApiClientResponse<TData, TError>
    {
        /// <summary>
        /// When TData and TError are the same type, the one-argument constructors are ambiguous,
        /// and only the two-argument one can be called.
        /// </summary>
        private readonly TData _data;
        private readonly TError _error;

        /// <summary>
        /// The data stored in this response
        /// </summary>
        public TData Data => _data;
        
        /// <summary>
        /// The error stored in this response
        /// </summary>
        public TError Error => _error;

        /// <summary>
        /// Initializes a response with both a result and an error.
        /// </summary>
        /// <param name="data">The data returned from the endpoint</param>
        /// <param name="error">The error returned from the endpoint</param>
        public ApiClientResponse(TData data, TError error)
        {
            _data = data;
            _error = error;
        }

        /// <summary>
        /// Initializes a response with a data result from the endpoint, representing success
        /// </summary>
        /// <param name="data">The result from the endpoint</param>
        public ApiClientResponse(TData data)
        {
            _data = data;
            _error = default;
        }

        /// <summary>
        /// Initializes a response with an error from the endpoint, representing failure
        /// </summary>
        /// <param name="error">The error from the endpoint</param>
        public ApiClientResponse(TError error)
        {
            _data = default;
            _error = error;
        }

        /// <summary>
        /// Returns whether or not this response contains an error from the endpoint
        /// </summary>
        public bool HasError => !EqualityComparer<TError>.Default.Equals(Error, default);

        /// <summary>
        /// Returns whether or not this response contains data from the endpoint
        /// </summary>
        public bool HasData => !EqualityComparer<TData>.Default.Equals(Data, default);

        /// <summary>
        /// Returns whether this response indicates a successful request.
        /// </summary>
        public bool IsOk => HasData && !HasError;
    }
}
