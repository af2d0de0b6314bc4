/*
 * Holds the outcome of a service call: an error string and an optional payload. A null or empty
 * error means success, so new Result(), whose error is null, counts as succeeded.
 */
namespace SocialModule {
	public struct Result {
		public string error;
        public string payload;

		public Result(string error, string payload = "") {
			this.error = error;
            this.payload = payload;
		}

		public bool Succeeded {
			get {
				return string.IsNullOrEmpty(error);
			}
		}
	}
}
