/*
 * Tests each field rule on its own. A rule is looked up by request field name in ValidationActions
 * and called with a value and that same name. The test then reads the status left on a fresh
 * service, where null means the value passed.
 */
using CommerceFulfillment.Service.Talbelor;
using MarsFramework;
using Talbelor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The field rules that a submit runs on the request it builds; each records its error on the
    /// service's submit helper.
    /// </summary>
    public class RequestValidationTests
    {
        /// <summary>
        /// The cases sit on the edges. A quantity of 100 passes, while 0 and 101 fail. Ten plain
        /// digits pass as a phone number, but nine digits or dashes fail. A 5-character zip passes,
        /// while 4 or 11 characters fail. State and country must be two letters. A date must parse,
        /// and 2001-01-01 is refused while 2999-01-01 passes.
        /// </summary>
        [Theory]
        [InlineData("cert_quantity_string", "100", null)]
        [InlineData("cert_quantity_string", "0", ErrorFields.MIN_ORDERS)]
        [InlineData("cert_quantity_string", "101", ErrorFields.MAX_ORDERS_EXCEEDED)]
        [InlineData("cert_quantity_string", "two", ErrorFields.INVALID_DATA_TYPE)]
        [InlineData("purchaser_phone", "2175550100", null)]
        [InlineData("purchaser_phone", "217-555-0100", ErrorFields.INVALID_NUMBER)]
        [InlineData("recipient_phone", "217555010", ErrorFields.INVALID_NUMBER)]
        [InlineData("purchaser_zip", "62701", null)]
        [InlineData("purchaser_zip", "6270", ErrorFields.FIELD_TOO_SHORT)]
        [InlineData("purchaser_zip", "62701-12345", ErrorFields.FIELD_TOO_LONG)]
        [InlineData("sch_delivery_date_time", "2999-01-01", null)]
        [InlineData("sch_delivery_date_time", "2001-01-01", ErrorFields.INVALID_DATE)]
        [InlineData("sch_delivery_date_time", "next week", ErrorFields.INVALID_DATE_FORMAT)]
        [InlineData("purchaser_state", "ILL", ErrorFields.FIELD_TOO_LONG)]
        [InlineData("purchaser_state", "I", ErrorFields.FIELD_TOO_SHORT)]
        [InlineData("purchaser_country", "USA", ErrorFields.FIELD_TOO_LONG)]
        [InlineData("recipient_country", "U", ErrorFields.FIELD_TOO_SHORT)]
        public void FieldRuleRecordsItsError(string field, string value, string expected)
        {
            TalbelorOrderService service = new TalbelorOrderService();

            new RequestValidation(service).ValidationActions[field](value, field);

            // A failing value must set exactly the expected code, and a passing one must leave
            // status unset.
            if (expected == null)
                Assert.Null(service.SubmitOrdersResponseHelper.Response.status);
            else
                Assert.Equal(OrderServiceTests.Code(expected), service.SubmitOrdersResponseHelper.Response.status.StatusCode);
        }
    }
}
