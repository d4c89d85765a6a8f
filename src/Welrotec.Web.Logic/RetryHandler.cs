using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Polly;

namespace Welrotec.Web.Logic
{
	/// <summary>
	/// Handles retry.
	/// </summary>
	public class RetryHandler
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RetryHandler"/> class.
		/// </summary>
		public RetryHandler()
		{
			InitializeDefaults();
		}

		/// <summary>
		/// Gets or sets the status codes for retry.
		/// </summary>
		/// <value>
		/// The status codes for retry.
		/// </value>
		public HttpStatusCode[] StatusCodesForRetry { get; set; }

		/// <summary>
		/// Gets or sets the time spans for retry.
		/// </summary>
		/// <value>
		/// The time spans for retry.
		/// </value>
		public TimeSpan[] TimeSpansForRetry { get; set; }

		/// <summary>
		/// Executes the specified action.
		/// </summary>
		/// <param name="action">The action.</param>
		/// <returns></returns>
		public HttpResponseMessage Execute(Func<HttpResponseMessage> action)
		{
			// The policy is rebuilt on every call, so changes to TimeSpansForRetry apply to the
			// next Execute.
			var policy = GetRetryPolicy();

			var attemptCount = 0;
			// One first attempt plus one per delay, so the three default delays give four
			// attempts.
			var maxAttemptAllowed = TimeSpansForRetry.Length + 1;

			return policy.Execute<HttpResponseMessage>(() =>
			{
				attemptCount += 1;

				var response = action.Invoke();

				// On the last attempt a retryable status is returned as-is instead of thrown, so
				// the caller gets the final response rather than an exception.
				if (StatusCodesForRetry.Contains(response.StatusCode) && attemptCount < maxAttemptAllowed)
				{
					throw new HttpRetryException();
				}

				return response;
			});
		}

		//Polly provides us with different ways to build a policy. Once the policy object is constructed,
		//it can be consumed in multiple threads
		private Policy GetRetryPolicy()
		{
			// Transport failures and cancellations are retried on the same delays. After the last
			// delay the exception reaches the caller.
			var policy = Policy
				.Handle<HttpRequestException>()
				.Or<OperationCanceledException>()
				.Or<System.Threading.Tasks.TaskCanceledException>()
				.Or<HttpRetryException>()
				.WaitAndRetry(TimeSpansForRetry);
			return policy;
		}

		private void InitializeDefaults()
		{
			TimeSpansForRetry = new[]
								{
									TimeSpan.FromMilliseconds(0), // This is to try once without delay.
									TimeSpan.FromMilliseconds(250),
									TimeSpan.FromMilliseconds(500)
								};

			//Http status code for retry
			StatusCodesForRetry = new[]
								  {
									  HttpStatusCode.RequestTimeout, // 408
									  HttpStatusCode.InternalServerError, // 500
									  HttpStatusCode.BadGateway, // 502
									  HttpStatusCode.ServiceUnavailable, // 503
									  HttpStatusCode.GatewayTimeout // 504
								  };
		}
	}
}
