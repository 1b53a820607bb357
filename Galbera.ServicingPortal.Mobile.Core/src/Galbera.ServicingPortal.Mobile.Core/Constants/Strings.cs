/*
 * Defines fixed texts as public const string fields of one static class: format templates with {0}
 * and {1} placeholders, labels, page titles, names under analytics headings, error and payment
 * messages, and a few lookup names. Because the fields are const, each value is copied into every
 * assembly that reads it at build time, so a changed value reaches other assemblies only after
 * they are rebuilt. Many payment texts come as a full template plus a Part2 tail, and several
 * start or end with a space so pieces join with single spacing. Names are case-sensitive: Today
 * and today are separate fields.
 */
#region Imports


#endregion

namespace Galbera.ServicingPortal.Mobile.Core.Constants
{
    /// <summary>
    /// This class contains all string constants used throughout the app.
    /// </summary>
    public static class Strings
    {
        #region app config

        /// <summary>
        /// Holds the 26 uppercase letters A to Z followed by the digits 0 to 9, 36 characters in
        /// all. It has no lowercase letters, so anything built by picking from it contains only
        /// uppercase letters and digits.
        /// </summary>
        public const string AllChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        #endregion app config

        #region strings

        /// <summary>
        /// One-placeholder template: string.Format(CustomerServiceEmailSubject, "A123") gives
        /// "Customer Service assistance for policy number A123". Extra arguments are ignored, and
        /// formatting it with no argument throws FormatException.
        /// </summary>
        public const string CustomerServiceEmailSubject = "Customer Service assistance for policy number {0}";
        public const string ClaimsEmailSubject = "Claims assistance for policy number {0}";
        /// <summary>
        /// SigninWithText and Hello each take one {0}; for example string.Format(Hello, "there")
        /// gives "Hello there!".
        /// </summary>
        public const string SigninWithText = "Sign in with {0}";
        public const string Hello = "Hello {0}!";
        /// <summary>
        /// LastUpdated and at both end in a space, so joined text keeps one space between words;
        /// LastUpdated + at gives "Last updated at ".
        /// </summary>
        public const string LastUpdated = "Last updated ";
        public const string at = "at ";
        /// <summary>
        /// ET holds "(ET)" in parentheses, while EasternTime further down holds bare "ET", so the
        /// two are not interchangeable.
        /// </summary>
        public const string ET = "(ET)";
        public const string FaceId = "Face ID";
        public const string TouchId = "Touch ID";
        public const string Fingerprint = "Fingerprint";
        public const string None = "None";
        public const string Ok = "Ok";
        public const string Close = "Close";
        public const string Error = "Error!";
        public const string ResetPassword = "Reset Password";
        public const string PacificTime = "PT";
        public const string EasternTime = "ET";
        /// <summary>
        /// These two values are what the Display attributes on DriverType.InsuredDriver and
        /// DriverType.ExcludedDriver hold, so editing them changes those attributes as well.
        /// </summary>
        public const string InsuredDriver = "Insured Driver";
        public const string ExcludedDriver = "Excluded Driver";
        public const string ShowPassword = "Show Password";
        public const string HidePassword = "Hide Password";
        #endregion strings

        #region Pages Title

        /// <summary>
        /// Title values often differ from their identifiers (DashboardTitle is "Dashboard Screen",
        /// MenuScreenTitle is "Menu Screen"), so search code by identifier, not by the shown text.
        /// </summary>
        public const string MenuScreenTitle = "Menu Screen";
        public const string ContactUsTitle = "Contact Us";
        public const string MyProfileTitle = "My Profile";
        public const string ContactCustomerServiceTitle = "Contact Customer Service";
        public const string ContactClaimsTitle = "Contact Claims";

        public const string LandingScreenTitle = "Landing Screen";
        public const string SignInScreenTitle = "Sign In Screen";
        public const string TermsAndConditionTitle = "Terms And Conditions";
        public const string SubmitPolicyTitle = "Submit Policy";
        public const string DashboardTitle = "Dashboard Screen";

        #endregion

        #region Buttons analytics name

        /// <summary>
        /// Each button name is spaced words ending in "Button", and the wording does not always
        /// echo the identifier; for example CustomerServiceOpenEmailAppButton holds "Customer
        /// Service Mail To Button".
        /// </summary>
        public const string ContactUsCustomerServiceButton = "Contact Us Customer Service Button";
        public const string ContactUsClaimsButton = "Contact Us Claims Button";
        public const string CallCustomerServiceButton = "Call Customer Service Button";
        public const string CallClaimsCenterButton = "Call Claims Center Button";
        /// <summary>
        /// The identifier CallBridaToButton shares no words with its value beyond "Call" and
        /// "Button". Code refers to it by identifier, so the value can be reworded without touching
        /// callers, once they are rebuilt.
        /// </summary>
        public const string CallBridaToButton = "Call Larkfield Button";
        public const string CustomerServiceOpenEmailAppButton = "Customer Service Mail To Button";
        public const string ClaimsOpenEmailAppButton = "Claims Mail To Button";
        public const string MyProfileButton = "My Profile Button";
        public const string ContactUsButton = "Contact Us Button";
        public const string ChangeAccountPasswordButton = "Change Account Password Button";
        public const string ChangeEmailButton = "Change Email Button";
        public const string ViewMyPoliciesButton = "View My Policies Button";
        public const string EditPaymentInfoButton = "Edit Payment Info Button";
        public const string SignOutButton = "Sign Out Button";
        public const string PrivacyPolicyButton = "Privacy Policy Button";
        public const string TermsOfUseButton = "Terms Of Use Button";
        public const string ShowHidePasswordButton = "Show Hide Password Button";
        public const string SignInButton = "Sign In Button";
        public const string CreateAnAccountButton = "Create An Account Button";
        public const string ForgotPasswordButton = "Forgot Password Button";
        public const string ContinueWithAppleButton = "Continue With Apple Button";
        public const string ContinueWithGoogleButton = "Continue With Google Button";
        public const string ContinueWithFacebookButton = "Continue With Facebook Button";
        public const string ContinueWithEmailButton = "Continue With Email Button";
        public const string SignInWithBiometricButton = "Sign In With Biometric Button";
        public const string ViewMyInsuranceCardButton = "View My Insurance Card Button";
        public const string GetAQuoteButton = "Get A Quote Button"; 
        public const string CAResidentNoticeButton = "California Resident Notice Button";
        public const string CAResidentRFIButton = "California Resident Request For Information Button";

        #endregion
        #region Report a Claim

        /// <summary>
        /// The claim texts mix screen titles and button names. WhatToExpect and
        /// WhatToExpectButtonReportClaim differ in capitalisation as well as suffix: "What To
        /// Expect" against "What to expect Button".
        /// </summary>
        public const string ReportAClaim = "Report A Claim";
        public const string ContactClaimDepartment = "Contact Claims Department";
        public const string WhatToExpectButtonReportClaim = "What to expect Button";
        public const string WhatToExpect = "What To Expect";
        public const string StartYourClaimButton = "Start Your Claim Button";
        public const string CallRoadsideAssistanceButton = "Call Roadside Assistance";
        public const string RoadSideAssistanceButton = "Roadside Assistance Button";

        #endregion
        #region MyPolicies

        public const string PolicyHome = "Policies";
        public const string AddExistingAutoPolicy = "Add Existing Auto Policy";
        public const string AddExistingAutoPolicyButton = "Add Existing Auto Policy Button";

        #endregion MyPolicies


        #region  PolicyDetails

        public const string PolicyEditButton = "Policy Edit Button";
        public const string PolicyDeleteButton = "Policy Delete Button";
        public const string Dialog = "Dialog";

        /// <summary>
        /// Each detail title and its button name differ only by a trailing " Button"; for example
        /// DriverDetails is "Driver Details" and DriverDetailsButton is "Driver Details Button".
        /// </summary>
        public const string PolicyDetails = "Policy Details";
        public const string DriverDetails = "Driver Details";
        public const string VehiclesDetails = "Vehicles Details";
        public const string VehiclesCoverage = "Vehicles Coverage";
        public const string DriverDetailsButton = "Driver Details Button";
        public const string VehiclesDetailsButton = "Vehicles Details Button";
        public const string VehiclesCoverageButton = "Vehicles Coverage Button";
        public const string PolicySummaryTab = "Policy Summary Tab";
        public const string CoverageTab = "Coverage Tab";
        public const string ContactMakeChangesButton = "Contact Make Changes Button";
        public const string DialogWithOneButton = "Dialog With One Button";
        public const string DialogContactButton = "Dialog Contact Button";
        public const string DialogOkButton = "Dialog Ok Button";
        public const string DialogCancelButton = "Dialog Cancel Button";
        public const string DialogDismissButton = "Dialog Dismiss Button";
        #endregion  PolicyDetails

        #region Chat

        public const string StartChatScreenTitle = "Start Chat Screen";
        public const string ChatScreenTitle = "Chat Screen";
        /// <summary>
        /// EndChatTitle, EndChatMessage, KeepActive and EndChat read together as a title, a body
        /// text and two choice labels.
        /// </summary>
        public const string EndChatTitle = "End Chat?";
        public const string EndChatMessage = "You can keep this chat active while you browse the app.";
        public const string KeepActive = "Keep active";
        public const string EndChat = "End Chat";

        public const string ChatTimeoutTitle = "Chat Session Timeout Alert.";
        public const string ChatTimeoutMessage = "The chat session will be terminated within a minute";

        #endregion Chat

        #region PolicyIdCard



        public const string PolicyIdCard = "Policy Id Card";
        public const string FlipButton = "Policy Id Card Flip";
        public const string IDCardCompanyTitle = "Larkfield Mutual";

        #endregion PolicyIdCard

        #region NoInternet

        public const string ConnectionLostTitle = "Connection Lost";

        #endregion

        #region MyPolicies

        /// <summary>
        /// This second MyPolicies region only continues the first. Regions are editor folding
        /// markers and do not change the compiled class.
        /// </summary>
        public const string NavigationScreenName = "View My Policies";

        public const string Button = "Button";
        public const string DriverName = "Driver's Name";
        public const string VehicleMakeModel = "Vehicle's Make Model";
        public const string Heading = "Heading";
        public const string Link = "Link";
        /// <summary>
        /// CarImage ends in "-" with no trailing space, so an appended count follows it directly:
        /// CarImage + "2" gives "Vehicle image with Vehicle Count -2".
        /// </summary>
        public const string CarImage = "Vehicle image with Vehicle Count -";
        public const string PolicyNumber = "Policy Number";
        public const string SelectingPolicyNumber = "Selecting this will open Policy details screen";
        /// <summary>
        /// SelectingDriverName and SelectingVehicleModel are verbatim strings that begin with a
        /// space, so appending one after a name leaves a single space between them.
        /// SelectingPolicyNumber has no leading space and needs its own separator.
        /// </summary>
        public const string SelectingDriverName = @" Selecting this will open Driver details screen";
        public const string SelectingVehicleModel = @" Selecting this will open Vehicle details screen";
        public const string AlertMessage = "Alert Message";

        #endregion MyPolicies

        #region Payment

        public const string CustomAmountNote = "Custom amount must be greater than the amount due.";

        #endregion Payment

        #region RoadSideAssistance

        public const string RoadSideAssistance = "Roadside Assistance";
        public const string ServiceDetails = "Service Details";
        public const string HowOftenCanIUseThisService = "How often can I use this service?";

        /// <summary>
        /// The literal pieces are joined with + but still form a single compile-time constant.
        /// Every piece except the last ends in a space, which keeps words apart where pieces meet,
        /// so keep those spaces when rewrapping.
        /// </summary>
        public const string RoadSideAssistanceDescription = "When Roadside Assistance coverage is purchased, authorized service " +
                                                    "representatives may provide the following 24/7 emergency " +
                                                  "roadside services to the insured vehicle.";

        public const string ServiceDetailsDescription = "Towing, winching, changing of a flat tire, lock out, jumping a dead " +
                                                        "battery, fluid delivery (insured is responsible for cost of fluid), and " +
                                                        "informational hotline.";

        /// <summary>
        /// The "\n\n" puts an empty line between the two paragraphs. The pieces before and after it
        /// again rely on their trailing spaces.
        /// </summary>
        public const string HowOftenCanIUseThisServiceDescription = "Services may be used two (2) times per policy period. Rates vary " +
                                                        "depending on the vehicle(s) age." +
                                                        "\n\n" +
                                                        "If you have used this service more than twice, or if you do not have " +
                                                        "roadside coverage, you will be responsible for the cost of services.";


        #endregion RoadSideAssistance

        #region Login

        public const string UsernameEmpty = "Username cannot be empty";
        public const string EmailNotValid = "Email is not valid";
        public const string PasswordEmpty = "Password cannot be empty";

        public const string BiometricAccessTitle = "Sign Into Larkfield";
        public const string BiometricAccessMessage = "This allows you to securely sign into the app.";

        public const string UserCancalledSignUp = "User Cancelled The Sign-up Process!";
        public const string InvalidCredentials = "The username or password entered was invalid.";
        /// <summary>
        /// UnAuthorizedUser's text speaks of a timed-out session rather than of permissions; expect
        /// that wording wherever the identifier is used.
        /// </summary>
        public const string UnAuthorizedUser = "Your recent session timed out due to inactivity. Please login again.";
        #endregion Login

        #region ErrorAlerts

        public const string GenericAPIError = "We're sorry, there seems to have been an error. Please try again.";
        public const string ResorceNotFoundError = "The resource you are trying to fetch is not available.";

        public const string ErrorFetchingBillingDetail = "There is some error fetching billing detail, Please try again.";
        /// <summary>
        /// This text uses the typographic apostrophe ’ rather than ASCII ', so exact comparisons
        /// with text typed using ' will not match. NoPaymentHistory further down does the same.
        /// </summary>
        public const string ContactUsCustomerServiceDescription = "Questions about your policy or recent installment bill, we’re here 24/7!";
        public const string ContactUsClaimsDescription = "Need to file a claim, or have questions regarding an existing claim?";
        /// <summary>
        /// PaymentHistoryView and BillingPaymentsView hold their own identifiers written without
        /// spaces, unlike most screen names here, so any exact match against them must use that
        /// form.
        /// </summary>
        public const string PaymentHistoryView = "PaymentHistoryView";
        public const string BillingPaymentsView = "BillingPaymentsView";        
        public const string YourAccountisUptoDate = "Your account is up-to-date.";

        /// <summary>
        /// This text fixes the count at 5 days inside the string, unlike
        /// PayToAvoidCancallationTitle, which stops at "in".
        /// </summary>
        public const string PayToAvoidCancellationin5days = "Pay to avoid cancellation in 5 days";
        #endregion ErrorAlerts

        #region selectCardView

        public const string SelectCardView = "SelectCardView";
        public const string CreditDebitCardHeaderText = "Credit & Debit Cards";
        public const string SelectCard = "Select Card";

        
        public const string PaymentMethodsTitle = "Payment Methods View";
        public const string EditPaymentMethod = "Edit Payment Method";
        
        // payment complete

        public const string PaymentMethods = "Payment Methods";
        public const string ConfirmPaymentView = "ConfirmPaymentView";      
        public const string Processing = "Processing...";
        public const string PaymentComplete = "Payment Complete";
        public const string ReturntoHome = "Return to Home";
        public const string Success = "Success!";
        public const string ReturntoPaymentMethods = "Return to Payment Methods";
        #endregion selectCardView

        #region checkingAccountView

        public const string ConfirmPaymeCheckingAccountTitle = "ConfirmPayment Via Checking Account View";
        public const string CheckingAccountView = "Checking Account View";       
        public const string SelectAccount = "Select Account";
        public const string CheckingAccount = "Checking Account";

        public const string AddDifferentCheckingAccount = "Add different checking account";
        //add New Checking Card View
        public const string Addcheckingaccount = "Add checking account";

        #region Ach Messages
        public const string IsClickable = "Is Clickable";

        #endregion

        #endregion checkingAccountView

        #region paymentAmountView

        public const string PaymentAmountView = "Payment Amount View";
        public const string AddNewCheckingCardView = "Add New Checking Card View";
        public const string AddNewCard = "Add new card";

        /// <summary>
        /// These three messages end in "call us at " with a trailing space, so an appended value
        /// follows after one space. They differ only in naming the minimum, current or outstanding
        /// amount.
        /// </summary>
        public const string PaymentErrorMessage = "The amount entered must be greater than the minimum amount due. If you have any questions, please call us at ";

        public const string PaymentErrorMessageCurrentAmount = "The amount entered must be greater than the current amount due. If you have any questions, please call us at ";
        
        public const string PaymentErrorMessageForOutstandingBalance = "The amount entered must be greater than the outstanding balance due. If you have any questions, please call us at ";

        /// <summary>
        /// The "$0" here is literal text, not a format placeholder, because the string contains no
        /// braces.
        /// </summary>
        public const string PaymentErrorMessageValueZero = "You must have a payment amount greater than $0";

        /// <summary>
        /// YourPaymentOf ends in a space and pairs with the Part2 tails below: YourPaymentOf +
        /// "$25.00" + PaymentInProcessingHeaderPart2 gives "Your payment of $25.00 is processing.".
        /// </summary>
        public const string YourPaymentOf = "Your payment of ";

      
        public const string PaymentHistoryLinkTitle = "Payment History";
        /// <summary>
        /// In "${0}" the dollar sign is literal and {0} takes the amount, so
        /// string.Format(PaymentInProcessingHeader, "25.00") gives "Your Payment of $25.00 is
        /// processing.". This template capitalises Payment, while YourPaymentOf does not.
        /// </summary>
        public const string PaymentInProcessingHeader = "Your Payment of ${0} is processing.";
        public const string PaymentInProcessingHeaderPart2 = " is processing.";
        public const string MakePaymentLinkTitle = "Make a payment";
        public const string ViewAutoPayLinkTitle = "View auto pay settings";
        /// <summary>
        /// This template ends at "in" with no count; PaymentProcessAutomaticallyHeader1 adds {1}
        /// for the number of days.
        /// </summary>
        public const string PaymentProcessAutomaticallyHeader = "Your payment of ${0} will process automatically in";
        public const string PaymentProcessAutomaticallyHeaderPart2 = " will process automatically in";
        public const string PaymentProcessAutomaticallyHeader1 = "Your payment of ${0} will process automatically in {1} days.";
        /// <summary>
        /// The Part2 tail numbers from {0}, count first and unit second:
        /// string.Format(PaymentProcessAutomaticallyHeader1Part2, 3, Days) gives " will process
        /// automatically in 3 Days.".
        /// </summary>
        public const string  PaymentProcessAutomaticallyHeader1Part2 = " will process automatically in {0} {1}.";
        public const string PaymentDueInHeader = "Your payment of ${0} is due in";
        public const string PaymentDueInHeaderPart2 = " is due in";
        /// <summary>
        /// PaymentDueInHeader1 has no closing period, unlike PaymentProcessAutomaticallyHeader1.
        /// Its tail takes {0} as the count and {1} as the unit, so 1 and Day give " is due in 1
        /// Day".
        /// </summary>
        public const string PaymentDueInHeader1 = "Your payment of ${0} is due in {1} days";
        public const string PaymentDueInHeader1Part2 = " is due in {0} {1}";
        public const string PaymentDueTodayHeader = "Your payment of ${0} is due";
        public const string PaymentDueTodayHeaderPart2 = " is due";
        public const string PaymentDueTodayHeader1 = "Your payment of ${0} is due today";
        public const string PaymentDueTodayHeader1Part2 = " is due today";
        /// <summary>
        /// Takes the amount as {0} and the due date as {1}. Its Part2 tail carries no amount, so
        /// the date moves to {0}.
        /// </summary>
        public const string PaymentDueDatePassedHeader = "You payment of ${0} was due on {1}";
        public const string PaymentDueDatePassedHeaderPart2 = " was due on {0}";
        public const string PayToAvoidCancallationTitle = "Pay to avoid cancellation in";
        /// <summary>
        /// Both cancellation headers take the cancellation date as {0}, and its format is whatever
        /// the caller passes.
        /// </summary>
        public const string PolicyCancelledHeader = "Your policy was cancelled on {0}.";
        public const string ReInstatePolicyHeader = "Make a payment immediately to reinstate your policy.";
        public const string PolicyCancelledAndCanNotReinstatedHeader = "Your policy was cancelled on {0} and can not be reinstated.";
        public const string PayOutstandingBalanceTitle = "Pay your outstanding balance.";



        public const string OutstandingBalance = "Outstanding Balance";

        public const string MinimumAmount = "Minimum Amount";
        public const string InvalidRoutingNumber = "Invalid routing number entered";

        public const string RoutingABANumberPlaceHolderText = "Routing (ABA) Number";

        /// <summary>
        /// Ends in ": ", so an appended institution name follows the colon after one space.
        /// </summary>
        public const string FinancialInstitution = "Financial institution: ";

        public const string CardDeleteConfirmation = "Are you sure you want to delete the card? ";
        public const string InvalidCardMessage = "Invalid card number. Please check your card";

        public const string PaymentPopUpCancellationMessage = "Are you sure you want to cancel the payment?";
        public const string NoPaymentHistory = "You don’t have any payment history.";

        /// <summary>
        /// The "\r\n" breaks the message into two lines. The second line starts with a space, and
        /// "call" is followed by two spaces before any appended text.
        /// </summary>
        public const string PaymentTransactionFailedErrrorMessage = "Your transaction was unsuccessful.\r\n Please call  ";

        public const string PaymentFailedErrorMessageDueToCardDecline = "Your payment was unsuccessful. Please verify the payment information and try again or call ";

        public const string TotalPaymentAmountLabelText = "Custom Payment Amount Total";

        /// <summary>
        /// MessageNotePart1 ends in a space so a fee can sit between it and MessageNotePart2; with
        /// "$2.95" the result reads "…subject to a $2.95 third-party processing fee…".
        /// MessageNotePartConvenienceFeeNull drops that space, and because MessageNotePart2 starts
        /// with one, joining those two gives "…subject to a third-party processing fee…".
        /// </summary>
        public const string MessageNotePart1 = "Credit/Debit card payments are subject to a ";

        public const string MessageNotePartConvenienceFeeNull = "Credit/Debit card payments are subject to a";
        public const string MessageNotePart2 = " third-party processing fee. You can avoid this fee by signing up for automatic payments before your next installment payment.";
        /// <summary>
        /// paymentComplete1 ends in "fee of " for an appended amount, while
        /// paymentCompleteConvenienceFeeNull is a complete sentence that needs nothing appended.
        /// </summary>
        public const string paymentComplete1 = "Please note: Your payment amount above does not include the third-party processing fee of ";

        public const string paymentCompleteConvenienceFeeNull = "Please note: Your payment is subject to a third-party processing fee which is not included in the total.";
        public const string InvalidCardErrorMessage = "Invalid card number. Please check your card number and try again.";
        public const string CardMaskingError = "There was a problem validating your card number. Please check your card number and try again.";

        #region Days 

        /// <summary>
        /// Day and Days give the singular and plural unit that can fill the {1} slot of the Part2
        /// tails above. Today and today differ only in case and are separate constants.
        /// </summary>
        public const string Days = "Days";
        public const string Day = "Day";
        public const string Today = "Today";
        public const string today = "today";

        #endregion Days 

        #endregion paymentAmountView

        #region GetAQuote

        public const string GetAQuote = "Get a quote";

        #endregion

        #region CustomAlertMessages

        public const string CustomMessage_Part1 = "Pay the Minimum Amount to keep your policy from cancelling. Your next bill will be due sooner.";

        public const string CustomMessage_Part2 = "Paying the Current Amount will keep your future billing due dates the same.";
        public const string EmptyUsernamePassword = "Please enter a username/password to continue.";

        #endregion

        #region Coverages

        public const string VehicleCoverageComprehensiveCollision = "Comprehensive/Collision";

        #endregion

        #region UserMigration

        /// <summary>
        /// Because this is a verbatim string, backslashes in it would be literal. The double space
        /// after the first sentence is kept exactly as written.
        /// </summary>
        public const string UserMigrationMessage= @"You cannot sign-in using your current password because it does meet secure password requirements.  Please change your password on the following screens.";

        /// <summary>
        /// This is a name rather than display text. Any code comparing against it depends on the
        /// exact value "MigrationStatus", case included.
        /// </summary>
        public const string UserMigrationKey = "MigrationStatus";
        #endregion

        #region PaymentTimeout/Error
        public const string PaymentTimeoutTitle = "Payment Processing.";
        public const string PaymentTimeoutMessage = "It's taking longer than usual to process your payment. If you do not receive a payment confirmation email within the next 24 hours, please call 1-800-555-0100";
        public const string ReturnToHomeScreen = "Return To Home Screen";
        #endregion
        #region CardValidations
        public const string InvalidCreditCardCExpirationDateMesssage = "Please provide valid credit card expiration date.";



        #endregion
        #region Http Client
        /// <summary>
        /// The value repeats the identifier, and any lookup by this name must match it exactly,
        /// case included.
        /// </summary>
        public const string PolicyCenterAclHttpClient = "PolicyCenterAclHttpClient";
        #endregion
    }
}
