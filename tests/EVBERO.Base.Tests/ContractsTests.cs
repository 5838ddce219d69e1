/*
 * Checks two contract pieces the admin side relies on. The resource classes must return their
 * English texts. BusinessResponse must count only ResponseCode.Success as a success, give a
 * default message per code or a given message, and turn an exception into a Failed response whose
 * message carries the exception text.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Resources;
using Xunit;

namespace EVBERO.Base.Tests
{
    public class ContractsTests
    {
        // The portal's grids and the backend's messages read their texts from the two resource classes.
        [Fact]
        public void Resources_return_their_texts()
        {
            Assert.Equal("Name", GeneralResources.Name);
            Assert.Equal("Schema has been approved successfully.", Messages.ApproveSchema);
        }

        // The administration services answer with BusinessResponse: only Success is a success.
        [Fact]
        public void BusinessResponse_is_a_success_only_for_Success()
        {
            var ok = new BusinessResponse(ResponseCode.Success);
            var failed = new BusinessResponse(ResponseCode.Failed);
            var invalid = new BusinessResponse(ResponseCode.ValidationError, "Name is required.");
            // The exception constructor takes no code, so the asserts below expect it to choose
            // Failed itself and keep the exception message.
            var thrown = new BusinessResponse(new InvalidOperationException("boom"));

            Assert.True(ok.IsSuccess);
            Assert.Equal("Process completed successfully.", ok.Message);
            Assert.False(failed.IsSuccess);
            Assert.Equal("Process failed.", failed.Message);
            Assert.False(invalid.IsSuccess);
            Assert.Equal("Name is required.", invalid.Message);
            Assert.False(thrown.IsSuccess);
            Assert.Equal(ResponseCode.Failed, thrown.Code);
            Assert.Contains("boom", thrown.Message);
        }
    }
}
