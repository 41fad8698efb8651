/*
 * Defines the typed shapes that JSON responses from an order and payment API are read into: each
 * nested class under ResponseJson stands for the reply to one call (sub-status list, payment,
 * order search, order detail, and several order updates, cancel and confirm). Each reply pairs the
 * shared ResultModel_Class in Results with its own MessageModel_Class list, and some also carry a
 * data payload (statuses, a payment, order numbers with paging, or full orders). Every leaf value,
 * including amounts, dates and flags, is kept as a string, so any parsing into numbers or dates is
 * left to the caller. Any reference property whose key is absent from the JSON keeps its default
 * of null. The only code that runs is an OnDeserialized hook in SearchOrder's paging model, which
 * turns null counters into 0 once reading finishes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace RakutenPayLib
{
    /// <summary>
    /// Container only: ResponseJson has no members of its own, and each nested class is the target
    /// type for a different response, so callers name them as ResponseJson.getOrder,
    /// ResponseJson.SearchOrder and so on.
    /// </summary>
    public class ResponseJson
    {
        /// <summary>
        /// Reply to the sub-status list call; [DataContract] makes its members opt-in, so a
        /// property added here without [DataMember] is left out of the contract.
        /// </summary>
        [DataContract]
        public class getSubStatusList
        {
            /// <summary>
            /// Shared result block; the same ResultModel_Class type is used by every response in
            /// this file, so a change to it affects all of them.
            /// </summary>
            [DataMember] public ResultModel_Class Results { get; set; }
            /// <summary>
            /// Messages returned with the call; this MessageModel_Class has no orderNumber, unlike
            /// the message types of most other responses here.
            /// </summary>
            [DataMember] public List<MessageModel_Class> MessageModelList { get; set; }
            /// <summary>
            /// One entry per order progress value, each holding the sub-statuses defined under it.
            /// </summary>
            [DataMember] public List<StatusModel_Class> StatusModelList { get; set; }
            public class MessageModel_Class
            {
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
            }

            public class StatusModel_Class
            {
                /// <summary>
                /// Progress value kept as a string, as it arrives in the JSON.
                /// </summary>
                [DataMember] public string orderProgress { get; set; }
                /// <summary>
                /// Null when the key is missing, so callers must check before iterating.
                /// </summary>
                [DataMember] public List<SubStatusModel_Class> SubStatusModelList { get; set; }
                public class SubStatusModel_Class
                {
                    [DataMember] public string subStatusId { get; set; }
                    [DataMember] public string subStatusName { get; set; }
                    /// <summary>
                    /// Kept as a string, so sorting on it directly is textual: "10" sorts before
                    /// "2". Parse it to a number first if numeric order is needed.
                    /// </summary>
                    [DataMember] public string orderby { get; set; }
                }
            }
        }
        /// <summary>
        /// Reply to the payment lookup; unlike getOrder it carries a single OrderModel rather than
        /// a list.
        /// </summary>
        [DataContract]
        public class getPayment
        {
            [DataMember] public ResultModel_Class Results { get; set; }
            /// <summary>
            /// The JSON key is bound by this property name exactly as spelled here, so renaming the
            /// property changes which key it reads.
            /// </summary>
            [DataMember] public List<MessageModel_Class> MessageModeLList { get; set; }
            [DataMember] public OrderModel_Class OrderModel { get; set; }
            public class MessageModel_Class
            {
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
                /// <summary>
                /// Ties a message to an order, which matters when a reply reports on more than one
                /// order.
                /// </summary>
                [DataMember] public string orderNumber { get; set; }
            }

            /// <summary>
            /// Order with the list of payment records made against it.
            /// </summary>
            public class OrderModel_Class
            {
                [DataMember] public string orderNumber { get; set; }
                /// <summary>
                /// One entry per payment record of the order; null if the key is absent.
                /// </summary>
                [DataMember] public List<PaymentModel_Class> PaymentModelList { get; set; }
                public class PaymentModel_Class
                {
                    [DataMember] public string orderPaymentNumber { get; set; }
                    [DataMember] public string paymentMethod { get; set; }
                    /// <summary>
                    /// Amount kept as text; the caller converts it before doing any arithmetic.
                    /// </summary>
                    [DataMember] public string paymentAmount { get; set; }
                    [DataMember] public string paymentStatus { get; set; }
                    /// <summary>
                    /// The request, failure, completion and cancel timestamps that follow are plain
                    /// strings with no date parsing here, so their format is whatever the JSON
                    /// supplies.
                    /// </summary>
                    [DataMember] public string paymentProcReqDatetime { get; set; }
                    [DataMember] public string paymentProcNgDatetime { get; set; }
                    [DataMember] public string paymentProcCmplDatetime { get; set; }
                    [DataMember] public string paymentProcCancelNgDate { get; set; }
                    [DataMember] public string paymentProcCancelCmplDatetime { get; set; }
                    [DataMember] public string paymentReqDatetime { get; set; }
                    [DataMember] public string paymentNgDatetime { get; set; }
                    [DataMember] public string paymentFixDatetime { get; set; }
                    [DataMember] public string paymentCancelNgDatetime { get; set; }
                    [DataMember] public string paymentCancelCmplDatetime { get; set; }
                    [DataMember] public string paymentCancelFixDatetime { get; set; }
                    [DataMember] public string payExpectDate { get; set; }
                    [DataMember] public string minusPayExpectDate { get; set; }
                    /// <summary>
                    /// List of plain strings rather than objects; null when absent and empty when
                    /// the JSON sends an empty array.
                    /// </summary>
                    [DataMember] public List<string> paymentOrganizationLinkageNumberList { get; set; }
                    /// <summary>
                    /// Card details; null unless the JSON includes the PaymentCardModel object, so
                    /// check it before reading the card fields.
                    /// </summary>
                    [DataMember] public PaymentCardModel_Class PaymentCardModel { get; set; }
                    public class PaymentCardModel_Class
                    {
                        [DataMember] public string cardName { get; set; }
                        [DataMember] public string cardYm { get; set; }
                        [DataMember] public string cardOwner { get; set; }
                        [DataMember] public string cardNumber { get; set; }
                        [DataMember] public string cardPayType { get; set; }
                        [DataMember] public string cardInstallmentDesc { get; set; }
                    }
                    /// <summary>
                    /// Kept as a separate nullable object like the card block; only the objects
                    /// present in the JSON are filled.
                    /// </summary>
                    [DataMember] public PaymentMultiModel_Class PaymentMultiModel { get; set; }
                    public class PaymentMultiModel_Class
                    {
                        [DataMember] public string eventDatetime { get; set; }
                        [DataMember] public string rcvgNumber { get; set; }
                        [DataMember] public string payInfoUrl{ get; set; }
                    }
                    /// <summary>
                    /// Transfer details, stored the same way as the other nullable sub-objects of a
                    /// payment.
                    /// </summary>
                    [DataMember] public PaymentBankModel_Class PaymentBankModel { get; set; }
                    public class PaymentBankModel_Class
                    {
                        [DataMember] public string transferDate { get; set; }
                        [DataMember] public string transferNameKana { get; set; }
                    }
                    /// <summary>
                    /// Refunds recorded against this payment; each entry uses a subset of the
                    /// payment's own fields.
                    /// </summary>
                    [DataMember] public List<RefundModel_Class> RefundModelList { get; set; }
                    /// <summary>
                    /// Shares field names with the payment class but is a separate type, so a
                    /// payment record can't be assigned where a refund is expected.
                    /// </summary>
                    public class RefundModel_Class
                    {
                        [DataMember] public string paymentAmount { get; set; }
                        [DataMember] public string paymentStatus { get; set; }
                        [DataMember] public string paymentProcCmplDatetime { get; set; }
                        [DataMember] public string paymentReqDatetime { get; set; }
                        [DataMember] public string paymentFixDatetime { get; set; }
                        [DataMember] public string payExpectDate { get; set; }
                    }


                }
            }
        }
        /// <summary>
        /// Result block shared by all responses; it has no [DataContract] attribute of its own and
        /// is declared directly under ResponseJson so every reply can refer to it.
        /// </summary>
        public class ResultModel_Class
        {
            /// <summary>
            /// Error code kept as a string, so compare it as text and not as a number.
            /// </summary>
            [DataMember] public string errorCode { get; set; }
            [DataMember] public string message { get; set; }
        }
        /// <summary>
        /// Reply to the memo update, with only a result and per-order messages and no data payload.
        /// </summary>
        [DataContract]
        public class UpdateOrderMemo
        {
            [DataMember] public ResultModel_Class Results { get; set; }
            /// <summary>
            /// Each message can carry the orderNumber it refers to.
            /// </summary>
            [DataMember] public List<MessageModel_Class> MessageModelList { get; set; }
            public class MessageModel_Class
            {
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
                [DataMember] public string orderNumber { get; set; }
            }

        }
        /// <summary>
        /// Reply to the remarks update; same shape as UpdateOrderMemo but with its own nested
        /// message type, so the two can't be swapped without copying fields.
        /// </summary>
        [DataContract]
        public class UpdateOrderRemarks
        {
            [DataMember] public ResultModel_Class Results { get; set; }
            [DataMember] public List<MessageModel_Class> MessageModelList { get; set; }
            public class MessageModel_Class
            {
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
                [DataMember] public string orderNumber { get; set; }
            }
        }
        /// <summary>
        /// Reply to the orderer update, with the same result-plus-messages shape.
        /// </summary>
        [DataContract]
        public class UpdateOrderOrderer
        {
            [DataMember] public ResultModel_Class Results { get; set; }
            [DataMember] public List<MessageModel_Class> MessageModelList { get; set; }
            public class MessageModel_Class
            {
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
                [DataMember] public string orderNumber { get; set; }
            }

        }
        /// <summary>
        /// Reply to the delivery update, with the same result-plus-messages shape.
        /// </summary>
        [DataContract]
        public class UpdateOrderDelivery
        {
            [DataMember] public ResultModel_Class Results { get; set; }
            [DataMember] public List<MessageModel_Class> MessageModelList { get; set; }
            public class MessageModel_Class
            {
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
                [DataMember] public string orderNumber { get; set; }
            }

        }
        /// <summary>
        /// Reply to the sender update; its messages add a dataNumber next to orderNumber.
        /// </summary>
        [DataContract]
        public class UpdateOrderSender
        {
            [DataMember] public ResultModel_Class Results { get; set; }
            /// <summary>
            /// The JSON key comes from the property name MessageModelList; the nested type's own
            /// name, MesasgeModel_Class, plays no part in matching.
            /// </summary>
            [DataMember] public List<MesasgeModel_Class> MessageModelList { get; set; }
            public class MesasgeModel_Class
            {
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
                /// <summary>
                /// Extra identifier that only this message type and UpdateOrderShipping's carry.
                /// </summary>
                [DataMember] public string dataNumber { get; set; }
                [DataMember] public string orderNumber { get; set; }
            }

        }
        /// <summary>
        /// Reply to the shipping update; its messages identify a shipping detail rather than an
        /// order.
        /// </summary>
        [DataContract]
        public class UpdateOrderShipping
        {
            [DataMember] public ResultModel_Class Results { get; set; }
            [DataMember] public List<MessageModel_Class> MessageModelList { get; set; }
            /// <summary>
            /// Has no orderNumber; a message is tied to its item through dataNumber and
            /// shippingDetailId instead.
            /// </summary>
            public class MessageModel_Class
            { 
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
                [DataMember] public string dataNumber { get; set; }
                /// <summary>
                /// Identifies the shipping record the message refers to, as also found in
                /// getOrder's ShippingModel_Class.
                /// </summary>
                [DataMember] public string shippingDetailId { get; set; }
            }

        }
        /// <summary>
        /// Reply to the order cancel call, with result and per-order messages only.
        /// </summary>
        [DataContract]
        public class CancelOrder
        {
            [DataMember] public ResultModel_Class Results { get; set; }
            [DataMember] public List<MessageModel_Class> MessageModelList { get; set; }
            public class MessageModel_Class
            {
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
                [DataMember] public string orderNumber { get; set; }
            }

        }
        /// <summary>
        /// Reply to the order confirm call, with the same shape as CancelOrder.
        /// </summary>
        [DataContract]
        public class ConfirmOrder
        {
            [DataMember] public ResultModel_Class Results { get; set; }
            [DataMember] public List<MessageModel_Class> MessageModelList { get; set; }
            public class MessageModel_Class
            {
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
                [DataMember] public string orderNumber { get; set; }
            }

        }
        /// <summary>
        /// Reply to the order search, which returns order numbers and paging data, not order
        /// details.
        /// </summary>
        [DataContract]
        public class SearchOrder
        {
            [DataMember] public ResultModel_Class Results { get; set; }
            /// <summary>
            /// Its message type has no orderNumber field.
            /// </summary>
            [DataMember] public List<MessageModel_Class> MessageModelList { get; set; }
            public class MessageModel_Class
            {
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
            }
            /// <summary>
            /// Matched order numbers only, as strings; null if the key is absent.
            /// </summary>
            [DataMember] public List<string> orderNumberList { get; set; }
            [DataMember] public PaginationResponseModel_Class PaginationResponseModel { get; set; }
            /// <summary>
            /// Paging counters for the search result.
            /// </summary>
            public class PaginationResponseModel_Class
            {
                /// <summary>
                /// On this int? property [DefaultValue(0)] doesn't change what ends up stored when
                /// deserializing; the 0 fallback comes from the OnDeserialized hook below.
                /// </summary>
                [DataMember, DefaultValue(0)] public int? totalRecordsAmount { get; set; }
                [DataMember, DefaultValue(0)] public int? totalPages { get; set; }
                [DataMember, DefaultValue(0)] public int? requestPage { get; set; }

                /// <summary>
                /// Runs once the whole object has been read, after every key present has been
                /// assigned, so it sees the final values.
                /// </summary>
                [OnDeserialized]
                private void OnDeserialized(StreamingContext c)
                {
                    // Replaces null with 0 and keeps any other value: a missing or null
                    // "totalRecordsAmount" becomes 0, and 25 stays 25. As a result, after
                    // deserialization a missing counter and an explicit 0 look the same, and the
                    // three counters are non-null whenever this hook has run.
                    totalRecordsAmount = (totalRecordsAmount == null) ? 0 : totalRecordsAmount;
                    totalPages = (totalPages == null) ? 0 : totalPages;
                    requestPage = (requestPage == null) ? 0 : requestPage; 
                }
            }
        }
        /// <summary>
        /// Reply to the order detail call; unlike getPayment it holds a list of orders.
        /// </summary>
        [DataContract]
        public class getOrder
        {
            [DataMember] public ResultModel_Class Results { get; set; }
            [DataMember] public List<MessageModel_Class> MessageModelList { get; set; }
            /// <summary>
            /// One entry per returned order; null when the key is absent.
            /// </summary>
            [DataMember] public List<OrderModel_Class> OrderModelList { get; set; }
            public class MessageModel_Class
            {
                [DataMember] public string messageType { get; set; }
                [DataMember] public string messageCode { get; set; }
                [DataMember] public string message { get; set; }
                /// <summary>
                /// Lets a message point to one specific order out of several.
                /// </summary>
                [DataMember] public string orderNumber { get; set; }
            }

            /// <summary>
            /// Full order record; every scalar is a string, and each nested block is null unless
            /// present in the JSON.
            /// </summary>
            public class OrderModel_Class
            {
                [DataMember] public string orderNumber { get; set; }
                [DataMember] public string orderProgress { get; set; }
                [DataMember] public string subStatusId { get; set; }
                [DataMember] public string subStatusName { get; set; }
                /// <summary>
                /// Timestamps are plain strings with no parsing here.
                /// </summary>
                [DataMember] public string orderDatetime { get; set; }
                [DataMember] public string shopOrderCfmDatetime { get; set; }
                [DataMember] public string orderFixDatetime { get; set; }
                [DataMember] public string shippingInstDatetime { get; set; }
                [DataMember] public string shippingCmplRptDatetime { get; set; }
                [DataMember] public string cancelDueDate { get; set; }
                [DataMember] public string deliveryDate { get; set; }
                [DataMember] public string shippingTerm { get; set; }
                [DataMember] public string remarks { get; set; }
                /// <summary>
                /// Flags are strings, not bools, so tests must compare text values.
                /// </summary>
                [DataMember] public string giftCheckFlag { get; set; }
                [DataMember] public string severalSenderFlag { get; set; }
                [DataMember] public string equalSenderFlag { get; set; }
                [DataMember] public string isolatedIslandFlag { get; set; }
                [DataMember] public string rakutenMemberFlag { get; set; }
                [DataMember] public string carrierCode { get; set; }
                [DataMember] public string emailCarrierCode { get; set; }
                [DataMember] public string orderType { get; set; }
                [DataMember] public string reserveNumber { get; set; }
                [DataMember] public string reserveDeliveryCount { get; set; }
                [DataMember] public string cautionDisplayType { get; set; }
                [DataMember] public string cautionDisplayDetailType { get; set; }
                [DataMember] public string rakutenConfirmFlag { get; set; }
                /// <summary>
                /// Prices and taxes are strings; convert them before adding or comparing amounts,
                /// since comparing them as text orders "900" above "1000".
                /// </summary>
                [DataMember] public string goodsPrice { get; set; }
                [DataMember] public string goodsTax { get; set; }
                [DataMember] public string postagePrice { get; set; }
                [DataMember] public string deliveryPrice { get; set; }
                [DataMember] public string paymentCharge { get; set; }
                [DataMember] public string paymentChargeTaxRate { get; set; }
                [DataMember] public string totalPrice { get; set; }
                [DataMember] public string requestPrice { get; set; }
                [DataMember] public string couponAllTotalPrice { get; set; }
                [DataMember] public string couponShopPrice { get; set; }
                [DataMember] public string couponOtherPrice { get; set; }
                [DataMember] public string additionalFeeOccurAmountToUser { get; set; }
                [DataMember] public string additionalFeeOccurAmountToShop { get; set; }
                [DataMember] public string asurakuFlag { get; set; }
                [DataMember] public string drugFlag { get; set; }
                [DataMember] public string dealFlag { get; set; }
                [DataMember] public string membershipType { get; set; }
                [DataMember] public string memo { get; set; }
                /// <summary>
                /// The @ lets the C# keyword serve as an identifier; the property's name is
                /// operator, and that is the key it binds to.
                /// </summary>
                [DataMember] public string @operator { get; set; }
                [DataMember] public string mailPlugSentence { get; set; }
                [DataMember] public string modifyFlag { get; set; }
                [DataMember] public string isTaxRecalc { get; set; }
                [DataMember] public string deliveryCertPrgFlag { get; set; }
                [DataMember] public string oneDayOperationFlag { get; set; }
                /// <summary>
                /// Orderer contact and address block; null when absent.
                /// </summary>
                [DataMember] public OrdererModel_Class OrdererModel { get; set; }
                public class OrdererModel_Class
                {
                    /// <summary>
                    /// Postal code arrives as two separate parts; this class doesn't join them.
                    /// </summary>
                    [DataMember] public string zipCode1 { get; set; }
                    [DataMember] public string zipCode2 { get; set; }
                    [DataMember] public string prefecture { get; set; }
                    [DataMember] public string city { get; set; }
                    [DataMember] public string subAddress { get; set; }
                    [DataMember] public string familyName { get; set; }
                    [DataMember] public string firstName { get; set; }
                    [DataMember] public string familyNameKana { get; set; }
                    [DataMember] public string firstNameKana { get; set; }
                    /// <summary>
                    /// The phone number is likewise split into three strings.
                    /// </summary>
                    [DataMember] public string phoneNumber1 { get; set; }
                    [DataMember] public string phoneNumber2 { get; set; }
                    [DataMember] public string phoneNumber3 { get; set; }
                    [DataMember] public string emailAddress { get; set; }
                    [DataMember] public string sex { get; set; }
                    [DataMember] public string birthYear { get; set; }
                    [DataMember] public string birthMonth { get; set; }
                    [DataMember] public string birthDay { get; set; }
                }
                /// <summary>
                /// Settlement method and card details for the order.
                /// </summary>
                [DataMember] public SettlementModel_Class SettlementModel { get; set; }
                public class SettlementModel_Class
                {
                    [DataMember] public string settlementMethod { get; set; }
                    [DataMember] public string cardName{ get; set; }
                    [DataMember] public string cardNumber{ get; set; }
                    [DataMember] public string cardOwner{ get; set; }
                    [DataMember] public string cardYm{ get; set; }
                    [DataMember] public string cardPayType{ get; set; }
                    [DataMember] public string cardInstallmentDesc{ get; set; }
                    [DataMember] public string rpaySettlementFlag{ get; set; }
                }
                /// <summary>
                /// Delivery method block.
                /// </summary>
                [DataMember] public DeliveryModel_Class DeliveryModel { get; set; }
                public class DeliveryModel_Class
                {
                    [DataMember] public string deliveryName { get; set; }
                    [DataMember] public string deliveryClass { get; set; }
                }
                /// <summary>
                /// Points used, as a string.
                /// </summary>
                [DataMember] public PointModel_Class PointModel { get; set; }
                public class PointModel_Class
                {
                    [DataMember] public string usedPoint { get; set; }
                }
                /// <summary>
                /// Wrapping is held in two slots, WrappingModel1 and WrappingModel2, which share
                /// one type; each is null unless its own key is present.
                /// </summary>
                [DataMember] public WrappingModel_Class WrappingModel1 { get; set; }
                public class WrappingModel_Class
                {
                    [DataMember] public string title { get; set; }
                    [DataMember] public string name { get; set; }
                    [DataMember] public string price { get; set; }
                    [DataMember] public string includeTaxFlag { get; set; }
                    [DataMember] public string deleteWrappingFlag { get; set; }
                    [DataMember] public string taxRate { get; set; }
                    [DataMember] public string taxPrince { get; set; }
                }
                [DataMember] public WrappingModel_Class WrappingModel2 { get; set; }
                /// <summary>
                /// One entry per package in the order; the item, sender, shipping and
                /// convenience-store details hang off each package.
                /// </summary>
                [DataMember] public List<PackageModel_Class> PackageModelList { get; set; }
                public class PackageModel_Class
                {
                    [DataMember] public string basketId { get; set; }
                    [DataMember] public string postagePrice { get; set; }
                    [DataMember] public string postageTaxRate { get; set; }
                    [DataMember] public string deliveryPrice { get; set; }
                    [DataMember] public string deliveryTaxRate { get; set; }
                    [DataMember] public string goodsTax { get; set; }
                    [DataMember] public string goodsPrice { get; set; }
                    [DataMember] public string totalPRice { get; set; }
                    [DataMember] public string noshi { get; set; }
                    [DataMember] public string packageDeleteFlag { get; set; }
                    /// <summary>
                    /// SenderModel_Class, ItemModel_Class, ShippingModel_Class and
                    /// DeliveryCvsModel_Class are declared beside PackageModel_Class inside
                    /// OrderModel_Class, not nested in it, so they are named
                    /// OrderModel_Class.SenderModel_Class and so on.
                    /// </summary>
                    [DataMember] public SenderModel_Class SenderModel { get; set; }
                    [DataMember] public List<ItemModel_Class> ItemModelList { get; set; }
                    [DataMember] public List<ShippingModel_Class> ShippingModelList { get; set; }
                    [DataMember] public DeliveryCvsModel_Class DeliveryCvsModel { get; set; }

                    /// <summary>
                    /// Separate property from totalPRice above; each one receives only the value
                    /// bound to its own name.
                    /// </summary>
                    [DataMember] public string totalPrice { get; set; }
                    [DataMember] public string defaultDeliveryCompanyCode { get; set; }
                }
                /// <summary>
                /// Recipient block of a package, with the same split zip code and phone fields as
                /// the orderer block plus an island flag.
                /// </summary>
                public class SenderModel_Class
                {
                    [DataMember] public string zipCode1 { get; set; }
                    [DataMember] public string zipCode2 { get; set; }
                    [DataMember] public string prefecture { get; set; }
                    [DataMember] public string city { get; set; }
                    [DataMember] public string subAddress { get; set; }
                    [DataMember] public string familyName { get; set; }
                    [DataMember] public string firstName { get; set; }
                    [DataMember] public string familyNameKana { get; set; }
                    [DataMember] public string firstNameKana { get; set; }
                    [DataMember] public string phoneNumber1 { get; set; }
                    [DataMember] public string phoneNumber2 { get; set; }
                    [DataMember] public string phoneNumber3 { get; set; }
                    [DataMember] public string isolatedIslandFlag { get; set; }
                }
                /// <summary>
                /// One ordered line item in a package.
                /// </summary>
                public class ItemModel_Class
                {
                    [DataMember] public string itemDetailId { get; set; }
                    [DataMember] public string itemName { get; set; }
                    [DataMember] public string itemId { get; set; }
                    [DataMember] public string itemNumber { get; set; }
                    [DataMember] public string manageNumber { get; set; }
                    /// <summary>
                    /// Unit price and quantity are strings; convert both before working out a line
                    /// total, for example "1200" and "3" give 3600.
                    /// </summary>
                    [DataMember] public string price { get; set; }
                    [DataMember] public string units { get; set; }
                    [DataMember] public string includePostageFlag { get; set; }
                    [DataMember] public string includeTaxFlag { get; set; }
                    [DataMember] public string includeCashOnDeliveryPostageFlag { get; set; }
                    [DataMember] public string selectedChoice { get; set; }
                    [DataMember] public string pointRate { get; set; }
                    [DataMember] public string pointType { get; set; }
                    [DataMember] public string inventoryType { get; set; }
                    [DataMember] public string delvdateInfo { get; set; }
                    [DataMember] public string restoreInventoryFlag { get; set; }
                    [DataMember] public string dealFlag { get; set; }
                    [DataMember] public string drugFlag { get; set; }
                    [DataMember] public string deleteItemFlag { get; set; }
                    [DataMember] public string taxRate { get; set; }
                    [DataMember] public string priceTaxIncl { get; set; }
                    [DataMember] public string isSingleItemShipping { get; set; }
                    /// <summary>
                    /// SKU variants of the item; null when the key is absent.
                    /// </summary>
                    [DataMember] public List<SkuModel_Class> SkuModelList { get; set; }
                }
                public class SkuModel_Class
                {
                    [DataMember] public string variantId { get; set; }
                    [DataMember] public string merchantDefinedSkuId { get; set; }
                    [DataMember] public string skuInfo { get; set; }
                }

                /// <summary>
                /// One shipment record of a package; shippingDetailId is the value
                /// UpdateOrderShipping messages refer to.
                /// </summary>
                public class ShippingModel_Class
                {
                    [DataMember] public string shippingDetailId { get; set; }
                    [DataMember] public string shippingNumber { get; set; }
                    [DataMember] public string deliveryCompany { get; set; }
                    [DataMember] public string deliveryCompanyName { get; set; }
                    [DataMember] public string shippingDate { get; set; }
                }
                /// <summary>
                /// Convenience-store pickup details of a package; null when not present.
                /// </summary>
                public class DeliveryCvsModel_Class
                {
                    [DataMember] public string cvsCode { get; set; }
                    [DataMember] public string storeGenreCode { get; set; }
                    [DataMember] public string storeCode { get; set; }
                    [DataMember] public string storeName { get; set; }
                    [DataMember] public string storeZip { get; set; }
                    [DataMember] public string storePrefecture { get; set; }
                    [DataMember] public string storeAddress { get; set; }
                    [DataMember] public string areaCode { get; set; }
                    [DataMember] public string depo { get; set; }
                    [DataMember] public string openTime { get; set; }
                    [DataMember] public string closeTime { get; set; }
                    [DataMember] public string cvsRemarks { get; set; }
                }
                /// <summary>
                /// Coupons applied to the order, each able to name an itemId.
                /// </summary>
                [DataMember] public List<CouponModel_Class> CouponModelList { get; set; }
                public class CouponModel_Class
                {
                    [DataMember] public string couponCode { get; set; }
                    [DataMember] public string itemId { get; set; }
                    [DataMember] public string couponName { get; set; }
                    [DataMember] public string couponSummary { get; set; }
                    [DataMember] public string couponCapital { get; set; }
                    [DataMember] public string couponCapitalCode { get; set; }
                    [DataMember] public string expiryDate { get; set; }
                    [DataMember] public string couponPrice { get; set; }
                    [DataMember] public string couponUnit { get; set; }
                    /// <summary>
                    /// Total coupon value as text; no check here ties it to couponPrice and
                    /// couponUnit.
                    /// </summary>
                    [DataMember] public string couponTotalPrice { get; set; }
                }
                /// <summary>
                /// List of change entries for the order.
                /// </summary>
                [DataMember] public List<ChangeReasonModel_Class> ChangeReasonModelList { get; set; }
                public class ChangeReasonModel_Class
                {
                    [DataMember] public string changeId { get; set; }
                    [DataMember] public string changeType { get; set; }
                    [DataMember] public string changeTypeDetail { get; set; }
                    [DataMember] public string changeReason { get; set; }
                    [DataMember] public string changeReasonDetail { get; set; }
                    /// <summary>
                    /// These three property names end in "string" and bind to JSON keys with
                    /// exactly those names.
                    /// </summary>
                    [DataMember] public string changeApplystring { get; set; }
                    [DataMember] public string changeFixstring { get; set; }
                    [DataMember] public string changeCmplstring { get; set; }
                }
                /// <summary>
                /// One tax summary entry per taxRate, each with its own request, total, charge,
                /// coupon and point amounts as strings.
                /// </summary>
                [DataMember] public List<TaxSummaryModel_Class> TaxSummaryModelList { get; set; }
                public class TaxSummaryModel_Class
                {
                    [DataMember] public string taxRate { get; set; }
                    [DataMember] public string reqPrice { get; set; }
                    [DataMember] public string reqPriceTax { get; set; }
                    [DataMember] public string totalPrice { get; set; }
                    [DataMember] public string paymentCharge { get; set; }
                    [DataMember] public string couponPrice { get; set; }
                    [DataMember] public string point { get; set; }
                }

                [OnDeserialized]
                private void OnDeserialized(StreamingContext c)
                {
                }
            }
        }
    }
}
