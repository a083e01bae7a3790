/*
 * Checks the string fields of an order submission and reports each problem to a shared response
 * helper instead of stopping at the first one. ValidationActions maps each request field name to a
 * rule method. A rule receives the field's value and that same name, gets a readable label through
 * RepacePropertName and ValidPropertyNames, and calls AppendError with an ErrorFields code and
 * placeholder values such as RequiredFieldName or MaximumLength. Only the cert value, cert
 * quantity and required-input rules ever return false, and only for an empty value. Every other
 * outcome returns true, with problems recorded only as appended errors.
 */
using CommerceFulfillment.Service.Talbelor;
using Talbelor.Utilities;
using MarsFramework;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CommerceFulfillment.Service.Talbelor
{

    public class RequestValidation
    {
        /// <summary>
        /// Every AppendError call in this class goes to this one instance, so the validator and the
        /// service passed to the constructor share the same helper object.
        /// </summary>
        public SubmitOrdersResponseHelper SubmitOrdersResponseHelper = null;
        /// <summary>
        /// The service's helper is read once here and kept, so it must already be set on the
        /// service, and a helper the service assigns later is not seen by this validator.
        /// </summary>
        public RequestValidation(global::Talbelor.TalbelorOrderService Talbelor)
        {
            this.SubmitOrdersResponseHelper = Talbelor.SubmitOrdersResponseHelper;
        }

        // <summary>  
        // Dictionary of rule methods keyed by property name.  
        // </summary>  
        public Dictionary<string, Func<string, string, bool>> ValidationActions
        {
            // Builds a new dictionary on every access, so a caller checking many fields should
            // read it once. Each rule takes the value and the property name, and needs that same
            // key as the name to pick its length limits and label. Recipient email and phone use
            // the email and phone rules directly, so unlike most recipient fields a blank value
            // there is reported as missing.
            get
            {
                // Brand has no entry in ValidPropertyNames, so its error messages show the raw key
                // Brand.
                return new Dictionary<string, Func<string, string, bool>>
                {
              {"Brand", RequiredInputValdiation},
                { "cert_value_string", IsValidCertValue},
                { "cert_quantity_string", IsValidCertQTY},
               {"cert_product_id_string", RequiredInputValdiation},

                    // Purchaser fields Validation
                {"purchaser_first_name" , RequiredInputValdiation},
                {"purchaser_middle_name",OptionInputValdiation},
                {"purchaser_last_name", RequiredInputValdiation},
                {"purchaser_street1", RequiredInputValdiation},
                {"purchaser_street2",OptionInputValdiation},
                {"purchaser_city", RequiredInputValdiation},
                {"purchaser_zip", IsValidZipCode},
                {"purchaser_state", RequiredInputValdiation},
                {"purchaser_country", RequiredInputValdiation},
                {"purchaser_email", IsValidEmail},
                {"purchaser_phone", RequiredInputValdiation},
                {"purchaser_mobile", OptionInputValdiation},

                    // Recepient fields Validation
                {"recipient_first_name", RequiredInputValdiation },
                {"recipient_middle_name",OptionInputValdiation},
                {"recipient_last_name", RequiredInputValdiation},
                {"recipient_street1",OptionInputValdiation},
                {"recipient_street2",OptionInputValdiation},
                {"recipient_city",OptionInputValdiation},
                {"recipient_zip",OptionInputValdiation},
                {"recipient_state", OptionInputValdiation},
                { "recipient_country", OptionInputValdiation },
                { "recipient_email", IsValidEmail },
                { "recipient_phone", IsValidPhone },
                { "recipient_mobile", OptionInputValdiation },
                { "cert_from", OptionInputValdiation },
                {"cert_to", OptionInputValdiation },
                { "partner_transaction_id", RequiredInputValdiation },
                {"po_number", OptionInputValdiation },
                {"purchaser_ip_address", OptionInputValdiation },
                { "cert_message", OptionInputValdiation },
                { "partner_transaction_note", OptionInputValdiation },
                { "sch_delivery_date_time", OptionInputValdiation}
                };
            }
        }
        /*Validation*/
        public Dictionary<string, string> ValidPropertyNames
        {
            // Maps request field names to the labels placed in error messages. RepacePropertName
            // reads this on every rule call, and each read builds a new dictionary. A name not
            // listed here is shown as given.
            get
            {
                return new Dictionary<string, string>
                {
               {"talbelor_solution_id","TalbelorSolutionID"},
                {"security_token","SecurityToken"},
                {"cert_quantity_string", "Cert Quantity"},
                {"cert_value_string", "FaceValue"},
               {"cert_product_id_string", "ObvifenCatalogItemNumber"},
                    // Purchaser fields
                {"purchaser_first_name" , "FirstName"},
                { "purchaser_middle_name","MiddleInitial"},
                {"purchaser_last_name", "LastName"},
                { "purchaser_street1","AddressLine1"},
                { "purchaser_street2","AddressLine2"},
                { "purchaser_city", "City"},
                { "purchaser_zip","PostalCode"},
                { "purchaser_state", "StateProvince"},
                { "purchaser_country", "CountryCode"},
                { "purchaser_email", "EmailAddress"},
                { "purchaser_phone","PhoneNumberDay"},
                { "purchaser_mobile", "MobilePhoneNumber"},

                    // Recepient fields
                { "recipient_first_name","Recipient FirstName"},
                { "recipient_middle_name","Recipient MiddleInitial"},
                { "recipient_last_name","Recipient LastName"},
                { "recipient_street1","Recipient AddressLine1"},
                { "recipient_street2","Recipient AddressLine2"},
                { "recipient_city","Recipient City"},
                { "recipient_state","Recipient StateProvince"},
                { "recipient_zip","Recipient PostalCode"},
                { "recipient_country", "Recipient CountryCode"},
                { "recipient_email", "Recipient EmailAddress"},
                { "recipient_phone", "Recipient PhoneNumberDay"},
                { "recipient_mobile", "Recipient mobile"},

                { "cert_from","FromName"},
                {"cert_to", "ToName"},
                { "cert_delivered_puchaser_SMS_alert","SendCertDeliveredSMS"},
                { "cert_delivered_recipient_SMS_alert","Recipient SendCertDeliveredSMS"},
                { "cert_viewed_SMS_alert","SendCertViewedSMS"},
                { "cert_viewed", "SendCertViewedEmail"},
                { "email_signature_line","EmailSignature"},
                { "partner_transaction_id","ObvifenTransactionId"},
                { "partner_transaction_note", "ObvifenTransactionNote"},
                { "sch_delivery_date_time","DeliveryDate"},
                {"po_number","PONumber"},
                {"purchaser_ip_address", "Purchaser_IP_Address"},
                {"transaction_count","Transaction_Count"},
                {"cert_message", "CustomMessage"}
                };
            }
        }
        /// <summary>
        /// Checks a face value. Every dollar sign is removed, and what remains must be digits with
        /// optional comma groups of exactly three digits and an optional two-digit decimal part. So
        /// "$1,250.00", "1250.00" and "25" pass, while "12.5" and "1,25" get INVALID_DATA_TYPE but
        /// still return true.
        /// </summary>
        private Boolean IsValidCertValue(string value, string propertyName)
        {
            string ReaplcePropertyName = RepacePropertName(propertyName);
            // This runs before the empty check, so value must not be null here. Because the dollar
            // signs are already gone, the pattern's optional leading $ never matches one.
            value = value.Replace("$", "");
            Regex Regcertifivare = new Regex(@"^\$?[0-9]+(,[0-9]{3})*(\.[0-9]{2})?$");
            if (value == "" || value == string.Empty || value == null)
            {
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });
                return false;
            }
            else if (!Regcertifivare.IsMatch(value))
            {
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.INVALID_DATA_TYPE, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });
            }
            return true;
        }
        /// <summary>
        /// Requires a whole number from 1 to 100. Int32.TryParse with default styles accepts
        /// surrounding spaces and a sign, so " 5" passes. "0" or "-3" gives MIN_ORDERS and "101"
        /// gives MAX_ORDERS_EXCEEDED. "2.5", "abc" and "99999999999", which is too large for Int32,
        /// all give INVALID_DATA_TYPE. Only an empty value returns false.
        /// </summary>
        private Boolean IsValidCertQTY(string value, string propertyName)
        {

            string ReaplcePropertyName = RepacePropertName(propertyName);
            if (value == "" || value == string.Empty || value == null)
            {
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });
                return false;
            }
            else
            {
                int certquantity;
                bool isNumeric = Int32.TryParse(value, out certquantity);
                // TryParse leaves certquantity at 0 when parsing fails, so without the isNumeric
                // test "abc" would be reported as MIN_ORDERS instead of INVALID_DATA_TYPE.
                if (isNumeric && certquantity <= 0)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.MIN_ORDERS, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MinOrders", "1" } });
                }
                else if (isNumeric && certquantity > 100)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.MAX_ORDERS_EXCEEDED, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaxOrders", "100" } });
                }
                else if (!isNumeric)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.INVALID_DATA_TYPE, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the label from ValidPropertyNames, or the name unchanged when it has no entry.
        /// TryGetValue sets its out value to null on a miss, which is why the name is assigned
        /// again. A null name makes TryGetValue throw.
        /// </summary>
        private string RepacePropertName(string propertyname)
        {
            string ReaplcePropertyName = propertyname;
            if (!ValidPropertyNames.TryGetValue(propertyname, out ReaplcePropertyName))
            {
                ReaplcePropertyName = propertyname;
            }
            return ReaplcePropertyName;
        }
        /// <summary>
        /// Rule for mandatory text fields. Value must not be null, since Trim runs before the null
        /// test. A whitespace-only value counts as missing and returns false. Otherwise length
        /// limits chosen by field name are applied to the trimmed value, and the method returns
        /// true whatever they record. The checks are separate ifs, so one value can append more
        /// than one error.
        /// </summary>
        private Boolean RequiredInputValdiation(string value, string propertyName)
        {
            string ReaplcePropertyName = RepacePropertName(propertyName);
            value = value.Trim();
            if (value == null || value == string.Empty || value == "")
            {
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });
                return false;
            }
            else
            {
                // These limits are inclusive: 55 characters passes and 56 is the first length
                // reported.
                if ((propertyName == "purchaser_first_name" || propertyName == "purchaser_last_name" || propertyName == "purchaser_street1" || propertyName == "recipient_first_name" || propertyName == "recipient_last_name") && value.Length > 55)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "55" } });
                }
                if (propertyName == "purchaser_city" && value.Length > 30)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "30" } });
                }
                // State and country codes must be exactly two characters after trimming. So "CA"
                // passes, "C" gets FIELD_TOO_SHORT and "CAL" gets FIELD_TOO_LONG.
                if (propertyName == "purchaser_state" && value.Length > 2)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "2" } });
                }
                if (propertyName == "purchaser_state" && value.Length < 2)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_SHORT, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MinimumLength", "2" } });
                }
                if (propertyName == "purchaser_country" && value.Length > 2)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "2" } });
                }
                if (propertyName == "purchaser_country" && value.Length < 2)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_SHORT, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MinimumLength", "2" } });
                }
                if (propertyName == "recipient_first_name" && value.Length > 55)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "55" } });
                }
                if (propertyName == "partner_transaction_id" && value.Length > 50)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "50" } });
                }
                // The purchaser phone must also be exactly ten digits. IsValidPhone records its
                // own error and its return value is ignored, so this rule still returns true.
                if (propertyName == "purchaser_phone")
                {
                    IsValidPhone(value, propertyName);
                }
                return true;
            }
        }
        /// <summary>
        /// Rule for optional fields. A blank or whitespace-only value passes with no error. A given
        /// value is trimmed and checked against the limit for its field name, and some fields go on
        /// to the zip, phone or date rules. The method always returns true.
        /// </summary>
        private Boolean OptionInputValdiation(string value, string propertyName)
        {
            string ReaplcePropertyName = RepacePropertName(propertyName);
            value = value.Trim();
            if (!string.IsNullOrWhiteSpace(value))
            {
                if (propertyName == "purchaser_middle_name" && value.Length > 35)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "35" } });
                }
                if (propertyName == "purchaser_street2" && value.Length > 55)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "55" } });
                }
                if (propertyName == "recipient_street1" && value.Length > 55)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "55" } });
                }
                if (propertyName == "recipient_street2" && value.Length > 55)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "55" } });
                }
                if (propertyName == "recipient_middle_name" && value.Length > 35)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "35" } });
                }
                if (propertyName == "recipient_city" && value.Length > 30)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "30" } });
                }
                if (propertyName == "recipient_state" && value.Length > 2)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "2" } });
                }
                if (propertyName == "recipient_state" && value.Length < 2)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_SHORT, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MinimumLength", "2" } });
                }
                // A recipient zip that is given gets the same 5 to 10 character rules as the
                // purchaser's.
                if (propertyName == "recipient_zip")
                {
                    this.IsValidZipCode(value, propertyName);
                }
                if (propertyName == "recipient_country" && value.Length >2)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "2" } });
                }
                if (propertyName == "recipient_country" && value.Length < 2)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_SHORT, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MinimumLength", "2" } });
                }
                // A given recipient mobile must be exactly ten digits, while a blank one is
                // accepted. By contrast, recipient_phone is mapped straight to IsValidPhone, which
                // reports a blank value as missing.
                if (propertyName == "recipient_mobile")
                {
                    IsValidPhone(value, propertyName);
                }
                if (propertyName == "cert_from" && value.Length > 100)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "100" } });
                }
                if (propertyName == "cert_to" && value.Length > 100)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "100" } });
                }
                // A message of exactly 450 characters passes; 451 is the first length reported.
                if (propertyName == "cert_message" && value.Length > 450)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "450" } });
                }
                if (propertyName == "email_signature_line" && value.Length > 300)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "300" } });
                }
                if (propertyName == "partner_transaction_note" && value.Length > 500)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "500" } });
                }
                // A given delivery date must parse and fall after midnight at the start of today;
                // see IsValidDate.
                if (propertyName == "sch_delivery_date_time")
                {
                    IsValidDate(value, propertyName);
                }
                // Fifteen characters fits the longest dotted-decimal IPv4 form, four groups of
                // three digits plus three dots. Only the length is checked, not the content.
                if (propertyName == "purchaser_ip_address" && value.Length > 15)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "15" } });
                }
                if (propertyName == "po_number" && value.Length > 50)
                {
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "50" } });
                }

            }
            return true;
        }
        /// <summary>
        /// Reports a blank value as missing. Otherwise the value must match this pattern: a local
        /// part of letters, digits, underscore, hyphen or dot; an @; then dot-separated labels
        /// ending in a 2 to 4 letter suffix, or a bracketed numeric form. A six-letter suffix
        /// therefore fails with INVALID_EMAIL. The method always returns true.
        /// </summary>
        private bool IsValidEmail(string value, string propertyName)
        {
            string ReaplcePropertyName = RepacePropertName(propertyName);
            Regex regex = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
            if (string.IsNullOrWhiteSpace(value))
            {
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });
            }
            else if (!regex.IsMatch(value))
            {
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.INVALID_EMAIL, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });
            }
            // This runs after either outcome above, so a value over 70 characters can record both
            // a format error and a length error. Value must not be null here.
            if (value.Length > 70)
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "70" } });
            return true;
        }

        /// <summary>
        /// Checks length only, from 5 to 10 characters, and accepts any characters. "1234" is too
        /// short and "12345-6789" (10) passes. The else-if chain records at most one error and the
        /// result is always true. Purchaser zips reach this untrimmed, so " 1234 " counts as 6 and
        /// passes.
        /// </summary>
        private bool IsValidZipCode(string value, string propertyName)
        {
            string ReaplcePropertyName = RepacePropertName(propertyName);
            if (string.IsNullOrWhiteSpace(value))
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });
            else if (value.Length < 5)
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_SHORT, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MinimumLength", "5" } });
            else if (value.Length > 10)
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName }, { "MaximumLength", "10" } });
            return true;
        }

        /// <summary>
        /// DateTime.Parse reads the value in the current culture, and a value it cannot read gives
        /// INVALID_DATE_FORMAT. A parsed value on or before DateTime.Today, which is midnight at
        /// the start of today, gives INVALID_DATE. So yesterday fails and today at 00:00 fails, but
        /// today at 15:00 passes. The method returns true either way.
        /// </summary>
        private bool IsValidDate(string value, string propertyName)
        {
            string ReaplcePropertyName = RepacePropertName(propertyName);
            try
            {
                DateTime dateTime = DateTime.Parse(value);
                if (dateTime <= DateTime.Today)
                    this.SubmitOrdersResponseHelper.AppendError(ErrorFields.INVALID_DATE, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });

            }
            catch
            {
                // The catch takes any exception from Parse, including the one for a null value,
                // and reports it as a format error.
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.INVALID_DATE_FORMAT, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });
                return true;
            }

            return true;
        }

        /// <summary>
        /// Accepts exactly ten digits with nothing else, so ten digits with dashes between them, or
        /// with a leading plus sign, fail with INVALID_NUMBER. A blank value is reported as
        /// missing. In .NET, \d also matches non-ASCII Unicode digits. The method always returns
        /// true.
        /// </summary>
        private bool IsValidPhone(string value, string propertyName)
        {
            string ReaplcePropertyName = RepacePropertName(propertyName);
            Regex Phonenumber = new Regex("^\\d{10}$");
            if (string.IsNullOrWhiteSpace(value))
            {
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });
            }
            else if (!Phonenumber.IsMatch(value))
            {
                this.SubmitOrdersResponseHelper.AppendError(ErrorFields.INVALID_NUMBER, new Dictionary<string, string>() { { "RequiredFieldName", ReaplcePropertyName } });
            }
            return true;
        }
    }
}
