/*
 * Defines CsvHelper class maps, each paired with a record type, for order-related CSV data. The
 * maps in the In group bind input columns by Japanese header name only, and every In record passes
 * each assigned string through Library.ConvertVT before storing it. The maps in the Out group pin
 * most columns to zero-based positions with a counter that increments once per Map call. Several
 * In records have an IsExec method that reports whether any field besides the order key was set,
 * so a caller can skip rows that carry no change. OrderCsv also reshapes timestamp and
 * delivery-name strings as they are assigned. The maps and records share no state; each map only
 * configures how CsvHelper reads or writes its paired record.
 */
using CsvHelper.Configuration;
using System;
using CsvHelper;

namespace RakutenPayLib
{
    /// <summary>
    /// Holds no members of its own and only groups the nested types. In and Out both contain types
    /// named UpdateOrderShippingMap, UpdateOrderShippingCsv and GetStatusCsv, and these are
    /// different classes with different fields. Code outside must qualify them as Csv.In.X or
    /// Csv.Out.X to get the intended one.
    /// </summary>
    public class Csv
    {
        /// <summary>
        /// None of the maps in this group sets an Index, so CsvHelper matches each member to its
        /// column by header text, and the column order in the input does not matter. Changing a
        /// header string in a map stops that member from binding to the old column. Every record
        /// here stores through a backing field so that its setter can route the value through
        /// ConvertVT.
        /// </summary>
        public class In
        {
            /// <summary>
            /// Binds the order key, the inventory-link setting and the cancel reason for one
            /// cancellation row. By default CsvHelper raises a header validation error when a
            /// mapped header is missing from the input, unless the reader is configured otherwise.
            /// </summary>
            public class CancelOrderCsvMap : ClassMap<CancelOrderCsv>
            {
                public CancelOrderCsvMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                    Map(m => m.InventoryRestoreType).Name("在庫連動区分");
                    Map(m => m.ChangeReasonDetailApply).Name("キャンセル理由");
                }
            }
            /// <summary>
            /// Has no IsExec, unlike the update records, so nothing here decides whether a row
            /// carries a change. All three values reach the consumer as whatever ConvertVT returns
            /// for the cell.
            /// </summary>
            public class CancelOrderCsv
            {
                /// <summary>
                /// Written only by the property setter below, so it holds either a ConvertVT result
                /// or its default null when the column was never assigned.
                /// </summary>
                private string _OrderNumber;
                /// <summary>
                /// Every In property follows this pattern: the getter returns the backing field,
                /// and the setter stores ConvertVT(value) rather than the raw cell text.
                /// </summary>
                public string OrderNumber { get => _OrderNumber; set => _OrderNumber = Library.ConvertVT(value); }
                private string _InventoryRestoreType;
                public string InventoryRestoreType { get => _InventoryRestoreType; set => _InventoryRestoreType = Library.ConvertVT(value); }
                private string _ChangeReasonDetailApply;
                public string ChangeReasonDetailApply { get => _ChangeReasonDetailApply; set => _ChangeReasonDetailApply = Library.ConvertVT(value); }
            }
            /// <summary>
            /// Binds only the order key. Other columns in the input are not mapped and are not read
            /// into the record.
            /// </summary>
            public class GetStatusMap : ClassMap<GetStatusCsv>
            {
                public GetStatusMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                }
            }
            /// <summary>
            /// A different type from Csv.Out.GetStatusCsv, which has forty payment-related columns.
            /// This one holds only the order key as ConvertVT returned it.
            /// </summary>
            public class GetStatusCsv
            {
                private string _OrderNumber;
                public string OrderNumber { get => _OrderNumber; set => _OrderNumber = Library.ConvertVT(value); }
            }
            /// <summary>
            /// Binds the key and seven memo-style change columns. The MailPlugSentence header
            /// includes its parenthesised part, and the whole string must match the input header
            /// for the member to bind.
            /// </summary>
            public class UpdateOrderMemoMap : ClassMap<UpdateOrderMemoCsv>
            {
                public UpdateOrderMemoMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                    Map(m => m.SubStatusId).Name("サブステータスID");
                    Map(m => m.DeliveryClass).Name("配送区分");
                    Map(m => m.DeliveryDate).Name("お届け日指定");
                    Map(m => m.ShippingTerm).Name("お届け時間帯");
                    Map(m => m.Memo).Name("ひとことメモ");
                    Map(m => m.Operator).Name("担当者");
                    Map(m => m.MailPlugSentence).Name("メール差込文(お客様へのメッセージ)");
                }
            }
            /// <summary>
            /// OrderNumber identifies the order. The other seven fields are the candidate changes
            /// that IsExec inspects.
            /// </summary>
            public class UpdateOrderMemoCsv
            {
                private string _OrderNumber;
                public string OrderNumber { get => _OrderNumber; set => _OrderNumber = Library.ConvertVT(value); }
                private string _SubStatusId;
                public string SubStatusId { get => _SubStatusId; set => _SubStatusId = Library.ConvertVT(value); }
                private string _DeliveryClass;
                public string DeliveryClass { get => _DeliveryClass; set => _DeliveryClass = Library.ConvertVT(value); }
                private string _DeliveryDate;
                public string DeliveryDate { get => _DeliveryDate; set => _DeliveryDate = Library.ConvertVT(value); }
                private string _ShippingTerm;
                public string ShippingTerm { get => _ShippingTerm; set => _ShippingTerm = Library.ConvertVT(value); }
                private string _Memo;
                public string Memo { get => _Memo; set => _Memo = Library.ConvertVT(value); }
                private string _Operator;
                public string Operator { get => _Operator; set => _Operator = Library.ConvertVT(value); }
                private string _MailPlugSentence;
                public string MailPlugSentence { get => _MailPlugSentence; set => _MailPlugSentence = Library.ConvertVT(value); }

                /// <summary>
                /// Returns true as soon as one of the seven change fields is non-null, using a
                /// short-circuit OR from left to right. OrderNumber is not tested, so a row with
                /// only a key returns false. For example, a row where only Memo was assigned
                /// returns true. Whether a blank cell counts as set depends on whether ConvertVT
                /// returns null for it, because only null is treated as absent.
                /// </summary>
                public bool IsExec()
                {
                    return SubStatusId != null || DeliveryClass != null || DeliveryDate != null || ShippingTerm != null
                    || Memo != null || Operator != null || MailPlugSentence != null;
                }
            }
            /// <summary>
            /// Maps six columns for reading and keeps the delete-flag header name. Because of
            /// Ignore, CsvHelper never assigns ShippingDeleteFlag, so that property stays null
            /// after a read whatever the input holds.
            /// </summary>
            public class UpdateOrderShippingMap : ClassMap<UpdateOrderShippingCsv>
            {
                public UpdateOrderShippingMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                    Map(m => m.BasketId).Name("送付先ID");
                    Map(m => m.ShippingDetailId).Name("発送明細ID");
                    Map(m => m.DeliveryCompany).Name("配送会社");
                    Map(m => m.ShippingNumber).Name("お荷物伝票番号");
                    Map(m => m.ShippingDate).Name("発送日");
                    Map(m => m.ShippingDeleteFlag).Name("発送情報削除フラグ").Ignore(); // 使用しないためIgnore指定
                }
            }
            /// <summary>
            /// Has no IsExec. BasketId and ShippingDetailId are read alongside the key, and
            /// ShippingDetailId is the only property here that treats an empty cell differently.
            /// </summary>
            public class UpdateOrderShippingCsv
            {
                private string _OrderNumber;
                public string OrderNumber { get => _OrderNumber; set => _OrderNumber = Library.ConvertVT(value); }
                private string _BasketId;
                public string BasketId { get => _BasketId; set => _BasketId = Library.ConvertVT(value); }
                private string _ShippingDetailId;
                /// <summary>
                /// A zero-length value is stored as null without calling ConvertVT, and any
                /// non-empty value goes through ConvertVT. For example, "" is stored as null, while
                /// a non-empty ID is stored as ConvertVT returns it. Callers can therefore test for
                /// null to find rows whose cell was empty.
                /// </summary>
                public string ShippingDetailId { get => _ShippingDetailId; set { if (value.Length > 0) { _ShippingDetailId = Library.ConvertVT(value); return; } _ShippingDetailId = null; } }
                private string _DeliveryCompany;
                public string DeliveryCompany { get => _DeliveryCompany; set => _DeliveryCompany = Library.ConvertVT(value); }
                private string _ShippingNumber;
                public string ShippingNumber { get => _ShippingNumber; set => _ShippingNumber = Library.ConvertVT(value); }
                private string _ShippingDate;
                public string ShippingDate { get => _ShippingDate; set => _ShippingDate = Library.ConvertVT(value); }
                /// <summary>
                /// Stays at its default null after reading, because the map ignores its column.
                /// Only direct assignment in code sets it.
                /// </summary>
                private string _ShippingDeleteFlag;
                public string ShippingDeleteFlag { get => _ShippingDeleteFlag; set => _ShippingDeleteFlag = Library.ConvertVT(value); }
            }
            /// <summary>
            /// Binds just the order key and the delivery method name.
            /// </summary>
            public class UpdateOrderDeliveryMap : ClassMap<UpdateOrderDeliveryCsv>
            {
                public UpdateOrderDeliveryMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                    Map(m => m.DeliveryName).Name("配送方法");
                }
            }
            /// <summary>
            /// A two-field record whose only change candidate is DeliveryName.
            /// </summary>
            public class UpdateOrderDeliveryCsv
            {
                private string _OrderNumber;
                public string OrderNumber { get => _OrderNumber; set => _OrderNumber = Library.ConvertVT(value); }
                private string _DeliveryName;
                public string DeliveryName { get => _DeliveryName; set => _DeliveryName = Library.ConvertVT(value); }

                /// <summary>
                /// The only change field is DeliveryName, so the result is whether it is non-null.
                /// A row that assigned it returns true; a row that left it unset returns false.
                /// </summary>
                public bool IsExec()
                {
                    return DeliveryName != null;
                }
            }
            /// <summary>
            /// Binds nineteen headers: the key, the reduction reason and seventeen orderer contact
            /// and profile fields. The birthday headers include their parenthesised year, month and
            /// day parts as part of the name.
            /// </summary>
            public class UpdateOrderOrdererMap : ClassMap<UpdateOrderOrdererCsv>
            {
                public UpdateOrderOrdererMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                    Map(m => m.ReductionReason).Name("減額変更理由");
                    Map(m => m.ZipCode1).Name("注文者_郵便番号1");
                    Map(m => m.ZipCode2).Name("注文者_郵便番号2");
                    Map(m => m.Prefecture).Name("注文者_都道府県");
                    Map(m => m.City).Name("注文者_郡市区");
                    Map(m => m.SubAddress).Name("注文者_それ以降の住所");
                    Map(m => m.FamilyName).Name("注文者_姓");
                    Map(m => m.FirstName).Name("注文者_名");
                    Map(m => m.FamilyNameKana).Name("注文者_姓カナ");
                    Map(m => m.FirstNameKana).Name("注文者_名カナ");
                    Map(m => m.PhoneNumber1).Name("注文者_電話番号1");
                    Map(m => m.PhoneNumber2).Name("注文者_電話番号2");
                    Map(m => m.PhoneNumber3).Name("注文者_電話番号3");
                    Map(m => m.EmailAddress).Name("注文者_メールアドレス");
                    Map(m => m.Sex).Name("注文者_性別");
                    Map(m => m.BirthYear).Name("注文者_誕生日(年)");
                    Map(m => m.BirthMonth).Name("注文者_誕生日(月)");
                    Map(m => m.BirthDay).Name("注文者_誕生日(日)");
                }
            }
            /// <summary>
            /// Every value after the key, eighteen in all, passes through ConvertVT before storage,
            /// the same as in the other In records.
            /// </summary>
            public class UpdateOrderOrdererCsv
            {
                private string _OrderNumber;
                public string OrderNumber { get => _OrderNumber; set => _OrderNumber = Library.ConvertVT(value); }
                private string _ReductionReason;
                public string ReductionReason { get => _ReductionReason; set => _ReductionReason = Library.ConvertVT(value); }
                private string _ZipCode1;
                public string ZipCode1 { get => _ZipCode1; set => _ZipCode1 = Library.ConvertVT(value); }
                private string _ZipCode2;
                public string ZipCode2 { get => _ZipCode2; set => _ZipCode2 = Library.ConvertVT(value); }
                private string _Prefecture;
                public string Prefecture { get => _Prefecture; set => _Prefecture = Library.ConvertVT(value); }
                private string _City;
                public string City { get => _City; set => _City = Library.ConvertVT(value); }
                private string _SubAddress;
                public string SubAddress { get => _SubAddress; set => _SubAddress = Library.ConvertVT(value); }
                private string _FamilyName;
                public string FamilyName { get => _FamilyName; set => _FamilyName = Library.ConvertVT(value); }
                private string _FirstName;
                public string FirstName { get => _FirstName; set => _FirstName = Library.ConvertVT(value); }
                private string _FamilyNameKana;
                public string FamilyNameKana { get => _FamilyNameKana; set => _FamilyNameKana = Library.ConvertVT(value); }
                private string _FirstNameKana;
                public string FirstNameKana { get => _FirstNameKana; set => _FirstNameKana = Library.ConvertVT(value); }
                private string _PhoneNumber1;
                public string PhoneNumber1 { get => _PhoneNumber1; set => _PhoneNumber1 = Library.ConvertVT(value); }
                private string _PhoneNumber2;
                public string PhoneNumber2 { get => _PhoneNumber2; set => _PhoneNumber2 = Library.ConvertVT(value); }
                private string _PhoneNumber3;
                public string PhoneNumber3 { get => _PhoneNumber3; set => _PhoneNumber3 = Library.ConvertVT(value); }
                private string _EmailAddress;
                public string EmailAddress { get => _EmailAddress; set => _EmailAddress = Library.ConvertVT(value); }
                private string _Sex;
                public string Sex { get => _Sex; set => _Sex = Library.ConvertVT(value); }
                private string _BirthYear;
                public string BirthYear { get => _BirthYear; set => _BirthYear = Library.ConvertVT(value); }
                private string _BirthMonth;
                public string BirthMonth { get => _BirthMonth; set => _BirthMonth = Library.ConvertVT(value); }
                private string _BirthDay;
                public string BirthDay { get => _BirthDay; set => _BirthDay = Library.ConvertVT(value); }

                /// <summary>
                /// Tests the seventeen contact and profile fields, from ZipCode1 through BirthDay.
                /// ReductionReason is not among them, so a row that sets only a reduction reason
                /// returns false. For example, a row with only PhoneNumber2 assigned returns true.
                /// </summary>
                public bool IsExec()
                {
                    return ZipCode1 != null || ZipCode2 != null || Prefecture != null || City != null || SubAddress != null
                    || FamilyName != null || FirstName != null || FamilyNameKana != null || FirstNameKana != null
                    || PhoneNumber1 != null || PhoneNumber2 != null || PhoneNumber3 != null
                    || EmailAddress != null || Sex != null || BirthYear != null || BirthMonth != null || BirthDay != null;
                }
            }
            /// <summary>
            /// Binds the order key with the gift-delivery and comment columns.
            /// </summary>
            public class UpdateOrderRemarksMap : ClassMap<UpdateOrderRemarksCsv>
            {
                public UpdateOrderRemarksMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                    Map(m => m.GiftCheck).Name("ギフト配送");
                    Map(m => m.Remarks).Name("コメント");
                }
            }
            /// <summary>
            /// Holds the key and two change candidates, GiftCheck and Remarks.
            /// </summary>
            public class UpdateOrderRemarksCsv
            {
                private string _OrderNumber;
                public string OrderNumber { get => _OrderNumber; set => _OrderNumber = Library.ConvertVT(value); }
                private string _GiftCheck;
                public string GiftCheck { get => _GiftCheck; set => _GiftCheck = Library.ConvertVT(value); }
                private string _Remarks;
                public string Remarks { get => _Remarks; set => _Remarks = Library.ConvertVT(value); }

                /// <summary>
                /// Returns true when GiftCheck or Remarks is non-null. The key alone gives false.
                /// </summary>
                public bool IsExec()
                {
                    return GiftCheck != null || Remarks != null;
                }
            }
            /// <summary>
            /// Binds order-level values: the reduction reason, the tax recalculation flag and two
            /// parallel blocks of six wrapping columns. The header names in each block end in 1 or
            /// 2.
            /// </summary>
            public class UpdateOrderSender_OrderMap : ClassMap<UpdateOrderSender_OrderCsv>
            {
                public UpdateOrderSender_OrderMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                    Map(m => m.ReductionReason).Name("減額変更理由");
                    Map(m => m.TaxRecalcFlag).Name("消費税再計算フラグ");
                    Map(m => m.Wrapping1_Title).Name("ラッピングタイトル1");
                    Map(m => m.Wrapping1_Name).Name("ラッピング名1");
                    Map(m => m.Wrapping1_Price).Name("ラッピング料金1");
                    Map(m => m.Wrapping1_TaxRate).Name("ラッピング税率1");
                    Map(m => m.Wrapping1_IncludeTaxFlag).Name("ラッピング税込別1");
                    Map(m => m.Wrapping1_DeleteWrappingFlag).Name("ラッピング削除フラグ1");
                    Map(m => m.Wrapping2_Title).Name("ラッピングタイトル2");
                    Map(m => m.Wrapping2_Name).Name("ラッピング名2");
                    Map(m => m.Wrapping2_Price).Name("ラッピング料金2");
                    Map(m => m.Wrapping2_TaxRate).Name("ラッピング税率2");
                    Map(m => m.Wrapping2_IncludeTaxFlag).Name("ラッピング税込別2");
                    Map(m => m.Wrapping2_DeleteWrappingFlag).Name("ラッピング削除フラグ2");
                }
            }
            /// <summary>
            /// The Wrapping1_ and Wrapping2_ groups mirror each other field for field. A field
            /// added to either group must also be added to the map and to IsExec, or IsExec will
            /// not see it.
            /// </summary>
            public class UpdateOrderSender_OrderCsv
            {
                private string _OrderNumber;
                public string OrderNumber { get => _OrderNumber; set => _OrderNumber = Library.ConvertVT(value); }
                private string _ReductionReason;
                public string ReductionReason { get => _ReductionReason; set => _ReductionReason = Library.ConvertVT(value); }
                private string _TaxRecalcFlag;
                public string TaxRecalcFlag { get => _TaxRecalcFlag; set => _TaxRecalcFlag = Library.ConvertVT(value); }
                private string _Wrapping1_Title;
                public string Wrapping1_Title { get => _Wrapping1_Title; set => _Wrapping1_Title = Library.ConvertVT(value); }
                private string _Wrapping1_Name;
                public string Wrapping1_Name { get => _Wrapping1_Name; set => _Wrapping1_Name = Library.ConvertVT(value); }
                private string _Wrapping1_Price;
                public string Wrapping1_Price { get => _Wrapping1_Price; set => _Wrapping1_Price = Library.ConvertVT(value); }
                private string _Wrapping1_TaxRate;
                public string Wrapping1_TaxRate { get => _Wrapping1_TaxRate; set => _Wrapping1_TaxRate = Library.ConvertVT(value); }
                private string _Wrapping1_IncludeTaxFlag;
                public string Wrapping1_IncludeTaxFlag { get => _Wrapping1_IncludeTaxFlag; set => _Wrapping1_IncludeTaxFlag = Library.ConvertVT(value); }
                private string _Wrapping1_DeleteWrappingFlag;
                public string Wrapping1_DeleteWrappingFlag { get => _Wrapping1_DeleteWrappingFlag; set => _Wrapping1_DeleteWrappingFlag = Library.ConvertVT(value); }
                private string _Wrapping2_Title;
                public string Wrapping2_Title { get => _Wrapping2_Title; set => _Wrapping2_Title = Library.ConvertVT(value); }
                private string _Wrapping2_Name;
                public string Wrapping2_Name { get => _Wrapping2_Name; set => _Wrapping2_Name = Library.ConvertVT(value); }
                private string _Wrapping2_Price;
                public string Wrapping2_Price { get => _Wrapping2_Price; set => _Wrapping2_Price = Library.ConvertVT(value); }
                private string _Wrapping2_TaxRate;
                public string Wrapping2_TaxRate { get => _Wrapping2_TaxRate; set => _Wrapping2_TaxRate = Library.ConvertVT(value); }
                private string _Wrapping2_IncludeTaxFlag;
                public string Wrapping2_IncludeTaxFlag { get => _Wrapping2_IncludeTaxFlag; set => _Wrapping2_IncludeTaxFlag = Library.ConvertVT(value); }
                private string _Wrapping2_DeleteWrappingFlag;
                public string Wrapping2_DeleteWrappingFlag { get => _Wrapping2_DeleteWrappingFlag; set => _Wrapping2_DeleteWrappingFlag = Library.ConvertVT(value); }

                /// <summary>
                /// Checks TaxRecalcFlag and all twelve wrapping fields, and any one of them being
                /// non-null gives true. OrderNumber is not checked either, so a key-only row
                /// returns false.
                /// </summary>
                public bool IsExec()
                {
                    // 注文者と同送付先の注文(管理画面では「一致」と表示される)の場合は、送付先項目のみで更新を行う
                    // そのためReductionReasonは送付先注文の更新フラグに含めない
                    return TaxRecalcFlag != null || Wrapping1_Title != null || Wrapping1_Name != null || Wrapping1_Price != null || Wrapping1_TaxRate != null
                        || Wrapping1_IncludeTaxFlag != null || Wrapping1_DeleteWrappingFlag != null
                        || Wrapping2_Title != null || Wrapping2_Name != null || Wrapping2_Price != null || Wrapping2_TaxRate != null
                        || Wrapping2_IncludeTaxFlag != null || Wrapping2_DeleteWrappingFlag != null;
                }
            }
            /// <summary>
            /// Binds thirty-six columns: a package's charges and tax rates, the recipient's
            /// address, name and phone, one item line with its pricing flags, and its SKU
            /// identifiers. As with every In map, matching is by header name, so the column order
            /// in the input is free.
            /// </summary>
            public class UpdateOrderSender_PackageMap : ClassMap<UpdateOrderSender_PackageCsv>
            {
                public UpdateOrderSender_PackageMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                    Map(m => m.BasketId).Name("送付先ID");
                    Map(m => m.PostagePrice).Name("送料");
                    Map(m => m.PostageTaxRate).Name("送料税率");
                    Map(m => m.DeliveryPrice).Name("代引料");
                    Map(m => m.DeliveryTaxRate).Name("代引料税率");
                    Map(m => m.GoodsTax).Name("消費税");
                    Map(m => m.Noshi).Name("のし");
                    Map(m => m.PackageDeleteFlag).Name("送付先モデル削除フラグ");
                    Map(m => m.ZipCode1).Name("送付先郵便番号1");
                    Map(m => m.ZipCode2).Name("送付先郵便番号2");
                    Map(m => m.Prefecture).Name("送付先都道府県");
                    Map(m => m.City).Name("送付先郡市区");
                    Map(m => m.SubAddress).Name("送付先それ以降の住所");
                    Map(m => m.FamilyName).Name("送付先姓");
                    Map(m => m.FirstName).Name("送付先名");
                    Map(m => m.FamilyNameKana).Name("送付先姓カナ");
                    Map(m => m.FirstNameKana).Name("送付先名カナ");
                    Map(m => m.PhoneNumber1).Name("送付先電話番号1");
                    Map(m => m.PhoneNumber2).Name("送付先電話番号2");
                    Map(m => m.PhoneNumber3).Name("送付先電話番号3");
                    Map(m => m.ItemDetailId).Name("商品明細ID");
                    Map(m => m.ItemName).Name("商品名");
                    Map(m => m.ItemNumber).Name("商品番号");
                    Map(m => m.Price).Name("単価");
                    Map(m => m.TaxRate).Name("商品税率");
                    Map(m => m.Units).Name("個数");
                    Map(m => m.IncludePostageFlag).Name("送料込別");
                    Map(m => m.IncludeTaxFlag).Name("税込別");
                    Map(m => m.IncludeCashOnDeliveryPostageFlag).Name("代引手数料込別");
                    Map(m => m.SelectedChoice).Name("項目・選択肢");
                    Map(m => m.RestoreInventoryFlag).Name("在庫連動オプション");
                    Map(m => m.DeleteItemFlag).Name("商品削除フラグ");
                    Map(m => m.VariantId).Name("SKU管理番号");
                    Map(m => m.MerchantDefinedSkuId).Name("システム連携用SKU番号");
                    Map(m => m.SkuInfo).Name("SKU情報");
                }
            }
            /// <summary>
            /// Has no IsExec. Every property here, including PackageDeleteFlag and DeleteItemFlag,
            /// is stored through ConvertVT and kept as a string.
            /// </summary>
            public class UpdateOrderSender_PackageCsv
            {
                private string _OrderNumber;
                public string OrderNumber { get => _OrderNumber; set => _OrderNumber = Library.ConvertVT(value); }
                private string _BasketId;
                public string BasketId { get => _BasketId; set => _BasketId = Library.ConvertVT(value); }
                private string _PostagePrice;
                public string PostagePrice { get => _PostagePrice; set => _PostagePrice = Library.ConvertVT(value); }
                private string _PostageTaxRate;
                public string PostageTaxRate { get => _PostageTaxRate; set => _PostageTaxRate = Library.ConvertVT(value); }
                private string _DeliveryPrice;
                public string DeliveryPrice { get => _DeliveryPrice; set => _DeliveryPrice = Library.ConvertVT(value); }
                private string _DeliveryTaxRate;
                public string DeliveryTaxRate { get => _DeliveryTaxRate; set => _DeliveryTaxRate = Library.ConvertVT(value); }
                private string _GoodsTax;
                public string GoodsTax { get => _GoodsTax; set => _GoodsTax = Library.ConvertVT(value); }
                private string _Noshi;
                public string Noshi { get => _Noshi; set => _Noshi = Library.ConvertVT(value); }
                private string _PackageDeleteFlag;
                public string PackageDeleteFlag { get => _PackageDeleteFlag; set => _PackageDeleteFlag = Library.ConvertVT(value); }
                private string _ZipCode1;
                public string ZipCode1 { get => _ZipCode1; set => _ZipCode1 = Library.ConvertVT(value); }
                private string _ZipCode2;
                public string ZipCode2 { get => _ZipCode2; set => _ZipCode2 = Library.ConvertVT(value); }
                private string _Prefecture;
                public string Prefecture { get => _Prefecture; set => _Prefecture = Library.ConvertVT(value); }
                private string _City;
                public string City { get => _City; set => _City = Library.ConvertVT(value); }
                private string _SubAddress;
                public string SubAddress { get => _SubAddress; set => _SubAddress = Library.ConvertVT(value); }
                private string _FamilyName;
                public string FamilyName { get => _FamilyName; set => _FamilyName = Library.ConvertVT(value); }
                private string _FirstName;
                public string FirstName { get => _FirstName; set => _FirstName = Library.ConvertVT(value); }
                private string _FamilyNameKana;
                public string FamilyNameKana { get => _FamilyNameKana; set => _FamilyNameKana = Library.ConvertVT(value); }
                private string _FirstNameKana;
                public string FirstNameKana { get => _FirstNameKana; set => _FirstNameKana = Library.ConvertVT(value); }
                private string _PhoneNumber1;
                public string PhoneNumber1 { get => _PhoneNumber1; set => _PhoneNumber1 = Library.ConvertVT(value); }
                private string _PhoneNumber2;
                public string PhoneNumber2 { get => _PhoneNumber2; set => _PhoneNumber2 = Library.ConvertVT(value); }
                private string _PhoneNumber3;
                public string PhoneNumber3 { get => _PhoneNumber3; set => _PhoneNumber3 = Library.ConvertVT(value); }
                private string _ItemDetailId;
                public string ItemDetailId { get => _ItemDetailId; set => _ItemDetailId = Library.ConvertVT(value); }
                private string _ItemName;
                public string ItemName { get => _ItemName; set => _ItemName = Library.ConvertVT(value); }
                private string _ItemNumber;
                public string ItemNumber { get => _ItemNumber; set => _ItemNumber = Library.ConvertVT(value); }
                private string _Price;
                public string Price { get => _Price; set => _Price = Library.ConvertVT(value); }
                private string _TaxRate;
                public string TaxRate { get => _TaxRate; set => _TaxRate = Library.ConvertVT(value); }
                private string _Units;
                public string Units { get => _Units; set => _Units = Library.ConvertVT(value); }
                private string _IncludePostageFlag;
                public string IncludePostageFlag { get => _IncludePostageFlag; set => _IncludePostageFlag = Library.ConvertVT(value); }
                private string _IncludeTaxFlag;
                public string IncludeTaxFlag { get => _IncludeTaxFlag; set => _IncludeTaxFlag = Library.ConvertVT(value); }
                private string _IncludeCashOnDeliveryPostageFlag;
                public string IncludeCashOnDeliveryPostageFlag { get => _IncludeCashOnDeliveryPostageFlag; set => _IncludeCashOnDeliveryPostageFlag = Library.ConvertVT(value); }
                private string _SelectedChoice;
                public string SelectedChoice { get => _SelectedChoice; set => _SelectedChoice = Library.ConvertVT(value); }
                private string _RestoreInventoryFlag;
                public string RestoreInventoryFlag { get => _RestoreInventoryFlag; set => _RestoreInventoryFlag = Library.ConvertVT(value); }
                private string _DeleteItemFlag;
                public string DeleteItemFlag { get => _DeleteItemFlag; set => _DeleteItemFlag = Library.ConvertVT(value); }
                private string _VariantId;
                public string VariantId { get => _VariantId; set => _VariantId = Library.ConvertVT(value); }
                private string _MerchantDefinedSkuId;
                public string MerchantDefinedSkuId { get => _MerchantDefinedSkuId; set => _MerchantDefinedSkuId = Library.ConvertVT(value); }
                private string _SkuInfo;
                public string SkuInfo { get => _SkuInfo; set => _SkuInfo = Library.ConvertVT(value); }
            }
            /// <summary>
            /// Binds the key and four coupon columns: the code, the unit discount, the count used
            /// and the target item ID.
            /// </summary>
            public class UpdateOrderSender_CouponMap : ClassMap<UpdateOrderSender_CouponCsv>
            {
                public UpdateOrderSender_CouponMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                    Map(m => m.CouponCode).Name("クーポンコード");
                    Map(m => m.CouponPrice).Name("クーポン割引単価");
                    Map(m => m.CouponUnit).Name("クーポン利用数");
                    Map(m => m.ItemId).Name("クーポン対象の商品ID");
                }
            }
            /// <summary>
            /// A record of five ConvertVT-processed strings. Numeric-looking values such as
            /// CouponPrice and CouponUnit stay strings and are not parsed here.
            /// </summary>
            public class UpdateOrderSender_CouponCsv
            {
                private string _OrderNumber;
                public string OrderNumber { get => _OrderNumber; set => _OrderNumber = Library.ConvertVT(value); }
                private string _CouponCode;
                public string CouponCode { get => _CouponCode; set => _CouponCode = Library.ConvertVT(value); }
                private string _CouponPrice;
                public string CouponPrice { get => _CouponPrice; set => _CouponPrice = Library.ConvertVT(value); }
                private string _CouponUnit;
                public string CouponUnit { get => _CouponUnit; set => _CouponUnit = Library.ConvertVT(value); }
                private string _ItemId;
                public string ItemId { get => _ItemId; set => _ItemId = Library.ConvertVT(value); }
            }
            /// <summary>
            /// Only the order key is bound, so every other input column is left out of the record.
            /// </summary>
            public class ConfirmOrderMap : ClassMap<ConfirmOrderCsv>
            {
                public ConfirmOrderMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                }
            }
            /// <summary>
            /// Holds just the key, after ConvertVT, for one row.
            /// </summary>
            public class ConfirmOrderCsv
            {
                private string _OrderNumber;
                public string OrderNumber { get => _OrderNumber; set => _OrderNumber = Library.ConvertVT(value); }
            }
        }
        /// <summary>
        /// Most maps in this group take Index from a local counter c that starts at 0 and is
        /// post-incremented at each Map call, so column positions follow statement order. Inserting
        /// a Map line shifts every later column by one. The records are plain auto-properties with
        /// no ConvertVT step, except where a setter is written out.
        /// </summary>
        public class Out
        {
            public class SubStatusListCsvMap : ClassMap<SubStatusListCsv>
            {
                public SubStatusListCsvMap()
                {
                    // c++ yields the current value and then increments it, so the first mapped
                    // member gets index 0 and the next gets 1.
                    var c = 0;
                    // Gives storeId position 0, orderProgress 1, subStatusId 2, subStatusName 3
                    // and orderby 4.
                    Map(m => m.storeId).Index(c++).Name("店舗ID");
                    Map(m => m.orderProgress).Index(c++).Name("ステータス");
                    Map(m => m.subStatusId).Index(c++).Name("サブステータスID");
                    Map(m => m.subStatusName).Index(c++).Name("サブステータス名");
                    Map(m => m.orderby).Index(c++).Name("並び順");
                }
            }
            /// <summary>
            /// When this map is registered, the header text comes from Name() and not from the
            /// lowercase property names, so renaming a property here changes no header.
            /// </summary>
            public class SubStatusListCsv
            {
                public string storeId { get; set; }
                public string orderProgress { get; set; }
                public string subStatusId { get; set; }
                public string subStatusName { get; set; }
                public string orderby { get; set; }
            }
            /// <summary>
            /// Uses the same four-column layout as the other message maps: order key at 0, message
            /// type at 1, message code at 2 and message text at 3.
            /// </summary>
            public class CancelOrderMessageCsvMap : ClassMap<CancelOrderMessageCsv>
            {
                public CancelOrderMessageCsvMap()
                {
                    var c = 0;
                    Map(m => m.orderNumber).Index(c++).Name("注文番号");
                    Map(m => m.messageType).Index(c++).Name("メッセージ種別");
                    Map(m => m.messageCode).Index(c++).Name("メッセージコード");
                    Map(m => m.message).Index(c++).Name("メッセージ");
                }
            }
            /// <summary>
            /// Each instance is one message line tied to an order. Nothing here stops several rows
            /// from sharing the same orderNumber.
            /// </summary>
            public class CancelOrderMessageCsv
            {
                public string orderNumber { get; set; }
                public string messageType { get; set; }
                public string messageCode { get; set; }
                public string message { get; set; }
            }
            /// <summary>
            /// Has the same layout as CancelOrderMessageCsvMap but is a separate class bound to its
            /// own record type, so either can change without touching the other.
            /// </summary>
            public class GetStatusMessageCsvMap : ClassMap<GetStatusMessageCsv>
            {
                public GetStatusMessageCsvMap()
                {
                    var c = 0;
                    Map(m => m.orderNumber).Index(c++).Name("注文番号");
                    Map(m => m.messageType).Index(c++).Name("メッセージ種別");
                    Map(m => m.messageCode).Index(c++).Name("メッセージコード");
                    Map(m => m.message).Index(c++).Name("メッセージ");
                }
            }
            /// <summary>
            /// Message record for status lookups, with the same four string fields as the cancel
            /// message record.
            /// </summary>
            public class GetStatusMessageCsv
            {
                public string orderNumber { get; set; }
                public string messageType { get; set; }
                public string messageCode { get; set; }
                public string message { get; set; }
            }
            /// <summary>
            /// Keeps the four message columns at positions 0 to 3. The order of these four Map
            /// calls is what keeps this output aligned with the other message layouts.
            /// </summary>
            public class UpdateOrderSenderMessageCsvMap : ClassMap<UpdateOrderSenderMessageCsv>
            {
                public UpdateOrderSenderMessageCsvMap()
                {
                    var c = 0;
                    Map(m => m.orderNumber).Index(c++).Name("注文番号");
                    Map(m => m.messageType).Index(c++).Name("メッセージ種別");
                    Map(m => m.messageCode).Index(c++).Name("メッセージコード");
                    Map(m => m.message).Index(c++).Name("メッセージ");
                }
            }
            /// <summary>
            /// Holds one message line for a sender update, stored exactly as assigned.
            /// </summary>
            public class UpdateOrderSenderMessageCsv
            {
                public string orderNumber { get; set; }
                public string messageType { get; set; }
                public string messageCode { get; set; }
                public string message { get; set; }
            }
            /// <summary>
            /// Unlike the other maps in this group it sets no Index, so reading matches headers by
            /// name and column positions are left to CsvHelper. It has no delete-flag mapping,
            /// because this record has no such property.
            /// </summary>
            public class UpdateOrderShippingMap : ClassMap<UpdateOrderShippingCsv>
            {
                public UpdateOrderShippingMap()
                {
                    Map(m => m.OrderNumber).Name("注文番号");
                    Map(m => m.BasketId).Name("送付先ID");
                    Map(m => m.ShippingDetailId).Name("発送明細ID");
                    Map(m => m.DeliveryCompany).Name("配送会社");
                    Map(m => m.ShippingNumber).Name("お荷物伝票番号");
                    Map(m => m.ShippingDate).Name("発送日");
                }
            }
            /// <summary>
            /// Has the same fields as Csv.In.UpdateOrderShippingCsv minus the delete flag. Values
            /// are stored as given, with no ConvertVT step.
            /// </summary>
            public class UpdateOrderShippingCsv
            {
                public string OrderNumber { get; set; }
                public string BasketId { get; set; }
                private string _ShippingDetailId;
                /// <summary>
                /// An empty value becomes null and anything else is kept unchanged, for example ""
                /// becomes null. This matches the In record except that no ConvertVT call is made.
                /// </summary>
                public string ShippingDetailId { get => _ShippingDetailId; set { if (value.Length > 0) { _ShippingDetailId = value; return; } _ShippingDetailId = null; } }
                public string DeliveryCompany { get; set; }
                public string ShippingNumber { get; set; }
                public string ShippingDate { get; set; }
            }
            /// <summary>
            /// Lays out six columns: orderNumber 0, shippingDetailId 1, messageType 2, messageCode
            /// 3, message 4 and dataNumber 5. Because the shipping detail ID sits at position 1,
            /// the message fields are one position later than in the four-column message layouts.
            /// </summary>
            public class UpdateOrderShippingMessageCsvMap : ClassMap<UpdateOrderShippingMessageCsv>
            {
                public UpdateOrderShippingMessageCsvMap()
                {
                    var c = 0;
                    Map(m => m.orderNumber).Index(c++).Name("注文番号");
                    Map(m => m.shippingDetailId).Index(c++).Name("発送明細ID");
                    Map(m => m.messageType).Index(c++).Name("メッセージ種別");
                    Map(m => m.messageCode).Index(c++).Name("メッセージコード");
                    Map(m => m.message).Index(c++).Name("メッセージ");
                    Map(m => m.dataNumber).Index(c++).Name("データ番号");
                }
            }
            /// <summary>
            /// dataNumber is a string like every other field here, and nothing in this record
            /// converts or checks it.
            /// </summary>
            public class UpdateOrderShippingMessageCsv
            {
                public string orderNumber { get; set; }
                public string shippingDetailId { get; set; }
                public string messageType { get; set; }
                public string messageCode { get; set; }
                public string message { get; set; }
                public string dataNumber { get; set; }
            }
            /// <summary>
            /// Uses the standard four-column message layout at positions 0 to 3.
            /// </summary>
            public class ConfirmOrderMessageCsvMap : ClassMap<ConfirmOrderMessageCsv>
            {
                public ConfirmOrderMessageCsvMap()
                {
                    var c = 0;
                    Map(m => m.orderNumber).Index(c++).Name("注文番号");
                    Map(m => m.messageType).Index(c++).Name("メッセージ種別");
                    Map(m => m.messageCode).Index(c++).Name("メッセージコード");
                    Map(m => m.message).Index(c++).Name("メッセージ");
                }
            }
            /// <summary>
            /// Message record for order confirmations, with the same four fields as the other
            /// message records.
            /// </summary>
            public class ConfirmOrderMessageCsv
            {
                public string orderNumber { get; set; }
                public string messageType { get; set; }
                public string messageCode { get; set; }
                public string message { get; set; }
            }
            /// <summary>
            /// Has only two columns, orderNumber at 0 and orderProgress at 1.
            /// </summary>
            public class GetStatus2CsvMap : ClassMap<GetStatus2Csv>
            {
                public GetStatus2CsvMap()
                {
                    var c = 0;
                    Map(m => m.orderNumber).Index(c++).Name("注文番号");            // GetStatusCsvと整合しないのは、楽天APIの仕様
                    Map(m => m.orderProgress).Index(c++).Name("ステータス");
                }
            }
            public class GetStatus2Csv
            {
                public string orderNumber { get; set; } // GetStatusCsvと整合しないのは、楽天APIの仕様(CsvConvert.ReadCsvで紐づけ動作をする場合、この値を使用する)
                /// <summary>
                /// Bound to the same status header that Out.GetStatusCsvMap places at position 1.
                /// </summary>
                public string orderProgress { get; set; }
            }
            /// <summary>
            /// Lays out forty columns at positions 0 to 39, with OrderNumber at 0 and orderProgress
            /// at 1. The card fields run from cardName at 21 to cardInstallmentDesc at 26, and the
            /// refund group runs from 32 to 37. requestPrice is at 38 and paymentCharge at 39.
            /// </summary>
            public class GetStatusCsvMap : ClassMap<GetStatusCsv>
            {
                public GetStatusCsvMap()
                {
                    var c = 0;
                    Map(m => m.OrderNumber).Index(c++).Name("注文番号");
                    Map(m => m.orderProgress).Index(c++).Name("ステータス");
                    Map(m => m.settlementMethod).Index(c++).Name("支払方法名");
                    Map(m => m.orderPaymentNumber).Index(c++).Name("決済番号");
                    Map(m => m.paymentMethod).Index(c++).Name("決済手段");
                    Map(m => m.paymentAmount).Index(c++).Name("決済額");
                    Map(m => m.paymentStatus).Index(c++).Name("決済ステータス");
                    Map(m => m.paymentProcReqDatetime).Index(c++).Name("決済手続き依頼日時");
                    Map(m => m.paymentProcNgDateTime).Index(c++).Name("決済手続きNG日時");
                    Map(m => m.paymentProcCmplDatetime).Index(c++).Name("決済手続き完了日時");
                    Map(m => m.paymentProcCancelNgDate).Index(c++).Name("決済手続き取消NG日時");
                    Map(m => m.paymentProcCancelCmplDatetime).Index(c++).Name("決済手続き取消完了日時");
                    Map(m => m.paymentReqDatetime).Index(c++).Name("決済依頼日時");
                    Map(m => m.paymentNgDatetime).Index(c++).Name("決済NG日時");
                    Map(m => m.paymentFixDatetime).Index(c++).Name("決済確定日時");
                    Map(m => m.paymentCancelNgDatetime).Index(c++).Name("決済確定(取消NG)日時");
                    Map(m => m.paymentCancelCmplDatetime).Index(c++).Name("決済取消完了日時");
                    Map(m => m.paymentCancelFixDatetime).Index(c++).Name("決済取消確定日時");
                    Map(m => m.payExpectDate).Index(c++).Name("支払予定日");
                    Map(m => m.minusPayExpectDate).Index(c++).Name("マイナス支払予定日");
                    Map(m => m.paymentOrganizationLinkageNumberList).Index(c++).Name("決済機関連携番号");
                    Map(m => m.cardName).Index(c++).Name("カード決済_種類");
                    Map(m => m.cardYm).Index(c++).Name("カード決済_有効期限");
                    Map(m => m.cardOwner).Index(c++).Name("カード決済_名義人");
                    Map(m => m.cardNumber).Index(c++).Name("カード決済_番号");
                    Map(m => m.cardPayType).Index(c++).Name("カード決済_支払方法");
                    Map(m => m.cardInstallmentDesc).Index(c++).Name("カード決済_支払回数");
                    Map(m => m.eventDatetime).Index(c++).Name("マルチ決済_取引日時");
                    Map(m => m.rcvgNumber).Index(c++).Name("マルチ決済_収納番号");
                    Map(m => m.payInfoUrl).Index(c++).Name("マルチ決済_払込票");
                    Map(m => m.transferDate).Index(c++).Name("銀行振込決済_振込日");
                    Map(m => m.transferNameKana).Index(c++).Name("銀行振込決済_振込人名カナ");
                    Map(m => m.refund_paymentAmount).Index(c++).Name("返金_決済額");
                    Map(m => m.refund_paymentStatus).Index(c++).Name("返金_決済ステータス");
                    Map(m => m.refund_paymentProcCmplDatetime).Index(c++).Name("返金_決済手続き完了日時");
                    Map(m => m.refund_paymentReqDatetime).Index(c++).Name("返金_決済依頼日時");
                    Map(m => m.refund_paymentFixDatetime).Index(c++).Name("返金_決済確定日時");
                    Map(m => m.refund_payExpectDate).Index(c++).Name("返金_支払予定日");
                    Map(m => m.requestPrice).Index(c++).Name("請求金額");
                    Map(m => m.paymentCharge).Index(c++).Name("決済手数料");
                }
            }
            /// <summary>
            /// All forty values, including amounts and timestamps, are kept as strings exactly as
            /// assigned. No setter here reformats timestamps the way OrderCsv does.
            /// </summary>
            public class GetStatusCsv
            {
                public string OrderNumber { get; set; }
                public string orderProgress { get; set; }
                public string settlementMethod { get; set; }
                public string orderPaymentNumber { get; set; }
                public string paymentMethod { get; set; }
                public string paymentAmount { get; set; }
                public string paymentStatus { get; set; }
                public string paymentProcReqDatetime { get; set; }
                public string paymentProcNgDateTime { get; set; }
                public string paymentProcCmplDatetime { get; set; }
                public string paymentProcCancelNgDate { get; set; }
                public string paymentProcCancelCmplDatetime { get; set; }
                public string paymentReqDatetime { get; set; }
                public string paymentNgDatetime { get; set; }
                public string paymentFixDatetime { get; set; }
                public string paymentCancelNgDatetime { get; set; }
                public string paymentCancelCmplDatetime { get; set; }
                public string paymentCancelFixDatetime { get; set; }
                public string payExpectDate { get; set; }
                public string minusPayExpectDate { get; set; }
                public string paymentOrganizationLinkageNumberList { get; set; }
                public string cardName { get; set; }
                public string cardYm { get; set; }
                public string cardOwner { get; set; }
                public string cardNumber { get; set; }
                public string cardPayType { get; set; }
                public string cardInstallmentDesc { get; set; }
                public string eventDatetime { get; set; }
                public string rcvgNumber { get; set; }
                public string payInfoUrl { get; set; }
                public string transferDate { get; set; }
                public string transferNameKana { get; set; }
                public string refund_paymentAmount { get; set; }
                public string refund_paymentStatus { get; set; }
                public string refund_paymentProcCmplDatetime { get; set; }
                public string refund_paymentReqDatetime { get; set; }
                public string refund_paymentFixDatetime { get; set; }
                public string refund_payExpectDate { get; set; }
                public string requestPrice { get; set; }
                public string paymentCharge { get; set; }
            }
            /// <summary>
            /// Flattens order, package, recipient, item, wrapping and tax-breakdown fields into one
            /// record layout. The counter value at each Map call is the index that call assigns, so
            /// OrderNumber gets 0, OrderProgress 1, SubStatusId 2, SubStatusName 3, OrderDatetime
            /// 4, OrderDate 5 and OrderTime 6.
            /// </summary>
            public class OrderCsvMap : ClassMap<OrderCsv>
            {
                public OrderCsvMap()
                {
                    var c = 0;
                    Map(m => m.OrderNumber).Index(c++).Name("注文番号");
                    Map(m => m.OrderProgress).Index(c++).Name("ステータス");
                    Map(m => m.SubStatusId).Index(c++).Name("サブステータスID");
                    Map(m => m.SubStatusName).Index(c++).Name("サブステータス");
                    Map(m => m.OrderDatetime).Index(c++).Name("注文日時");
                    // OrderDate and OrderTime have their own columns right after OrderDatetime,
                    // even though the record's OrderDatetime setter also derives their values.
                    Map(m => m.OrderDate).Index(c++).Name("注文日");
                    Map(m => m.OrderTime).Index(c++).Name("注文時間");
                    Map(m => m.CancelDueDate).Index(c++).Name("キャンセル期限日");
                    Map(m => m.ShopOrderCfmDatetime).Index(c++).Name("注文確認日時");
                    Map(m => m.OrderFixDatetime).Index(c++).Name("注文確定日時");
                    Map(m => m.ShippingInstDatetime).Index(c++).Name("発送指示日時");
                    Map(m => m.ShippingCmplRptDatetime).Index(c++).Name("発送完了報告日時");
                    Map(m => m.SettlementMethod).Index(c++).Name("支払方法名");
                    Map(m => m.CardPayType).Index(c++).Name("クレジットカード支払い方法");
                    Map(m => m.CardInstallmentDesc).Index(c++).Name("クレジットカード支払い回数");
                    Map(m => m.DeliveryName).Index(c++).Name("配送方法");
                    Map(m => m.DeliveryClass).Index(c++).Name("配送区分");
                    Map(m => m.OrderType).Index(c++).Name("注文種別");
                    Map(m => m.SeveralSenderFlag).Index(c++).Name("複数送付先フラグ");
                    Map(m => m.EqualSenderFlag).Index(c++).Name("送付先一致フラグ");
                    Map(m => m.IsolatedIslandFlag).Index(c++).Name("離島フラグ");
                    Map(m => m.RakutenConfirmFlag).Index(c++).Name("楽天確認中フラグ");
                    Map(m => m.CautionDiaplayType).Index(c++).Name("警告表示タイプ");
                    Map(m => m.RakutenMemberFlag).Index(c++).Name("楽天会員フラグ");
                    Map(m => m.ModifyFlag).Index(c++).Name("購入履歴修正有無フラグ");
                    Map(m => m.GoodsPrice).Index(c++).Name("商品合計金額");
                    Map(m => m.GoodsTax).Index(c++).Name("消費税合計");
                    Map(m => m.PostagePrice).Index(c++).Name("送料合計");
                    Map(m => m.DeliveryPrice).Index(c++).Name("代引料合計");
                    Map(m => m.RequestPrice).Index(c++).Name("請求金額");
                    Map(m => m.TotalPrice).Index(c++).Name("合計金額");
                    Map(m => m.UsedPoint).Index(c++).Name("ポイント利用額");
                    Map(m => m.CouponAllTotalPrice).Index(c++).Name("クーポン利用総額");
                    Map(m => m.CouponShopPrice).Index(c++).Name("店舗発行クーポン利用額");
                    Map(m => m.CouponOtherPrice).Index(c++).Name("楽天発行クーポン利用額");
                    Map(m => m.OrdererZipCode1).Index(c++).Name("注文者郵便番号1");
                    Map(m => m.OrdererZipCode2).Index(c++).Name("注文者郵便番号2");
                    Map(m => m.OrdererPrefecture).Index(c++).Name("注文者住所都道府県");
                    Map(m => m.OrdererCity).Index(c++).Name("注文者住所郡市区");
                    Map(m => m.OrdererSubAddress).Index(c++).Name("注文者住所それ以降の住所");
                    Map(m => m.OrdererFamilyName).Index(c++).Name("注文者姓");
                    Map(m => m.OrdererFirstName).Index(c++).Name("注文者名");
                    Map(m => m.OrdererFamilyNameKana).Index(c++).Name("注文者姓カナ");
                    Map(m => m.OrdererFirstNameKana).Index(c++).Name("注文者名カナ");
                    Map(m => m.OrdererPhoneNumber1).Index(c++).Name("注文者電話番号1");
                    Map(m => m.OrdererPhoneNumber2).Index(c++).Name("注文者電話番号2");
                    Map(m => m.OrdererPhoneNumber3).Index(c++).Name("注文者電話番号3");
                    Map(m => m.OrdererEmailAddress).Index(c++).Name("注文者メールアドレス");
                    Map(m => m.OrdererSex).Index(c++).Name("注文者性別");
                    Map(m => m.ReserveNumber).Index(c++).Name("申込番号");
                    Map(m => m.ReserveDeliveryCount).Index(c++).Name("申込お届け回数");
                    Map(m => m.PackageBascketId).Index(c++).Name("送付先ID");
                    Map(m => m.PackagePostagePrice).Index(c++).Name("送付先送料");
                    Map(m => m.PackageDeliveryPrice).Index(c++).Name("送付先代引料");
                    Map(m => m.PackageGoodsTax).Index(c++).Name("送付先消費税合計");
                    Map(m => m.PackageGoodsPrice).Index(c++).Name("送付先商品合計金額");
                    Map(m => m.PackageTotalPrice).Index(c++).Name("送付先合計金額");
                    Map(m => m.PackageNoshi).Index(c++).Name("のし");
                    Map(m => m.SenderZipCode1).Index(c++).Name("送付先郵便番号1");
                    Map(m => m.SenderZipCode2).Index(c++).Name("送付先郵便番号2");
                    Map(m => m.SenderPrefecture).Index(c++).Name("送付先住所都道府県");
                    Map(m => m.SenderCity).Index(c++).Name("送付先住所郡市区");
                    Map(m => m.SenderSubAddress).Index(c++).Name("送付先住所それ以降の住所");
                    Map(m => m.SenderFamilyName).Index(c++).Name("送付先姓");
                    Map(m => m.SenderFirstName).Index(c++).Name("送付先名");
                    Map(m => m.SenderFamilyNameKana).Index(c++).Name("送付先姓カナ");
                    Map(m => m.SenderFirstNameKana).Index(c++).Name("送付先名カナ");
                    Map(m => m.SenderPhoneNumber1).Index(c++).Name("送付先電話番号1");
                    Map(m => m.SenderPhoneNumber2).Index(c++).Name("送付先電話番号2");
                    Map(m => m.SenderPhoneNumber3).Index(c++).Name("送付先電話番号3");
                    Map(m => m.ItemItemDetailId).Index(c++).Name("商品明細ID");
                    Map(m => m.ItemItemId).Index(c++).Name("商品ID");
                    Map(m => m.ItemItemName).Index(c++).Name("商品名");
                    Map(m => m.ItemItemNumber).Index(c++).Name("商品番号");
                    Map(m => m.ItemManageNumber).Index(c++).Name("商品管理番号");
                    Map(m => m.ItemPrice).Index(c++).Name("単価");
                    Map(m => m.ItemUnits).Index(c++).Name("個数");
                    Map(m => m.ItemIncludePostageFlag).Index(c++).Name("送料込別");
                    Map(m => m.ItemIncludeTaxFlag).Index(c++).Name("税込別");
                    Map(m => m.ItemIncludeCashOnDeliveryPostageFlag).Index(c++).Name("代引手数料込別");
                    Map(m => m.ItemSelectedChoice).Index(c++).Name("項目・選択肢");
                    Map(m => m.ItemPointRate).Index(c++).Name("ポイント倍率");
                    Map(m => m.ItemDelvdateInfo).Index(c++).Name("納期情報");
                    Map(m => m.ItemInventoryType).Index(c++).Name("在庫タイプ");
                    // The wrapping columns form two blocks of five, one for slot 1 and then one
                    // for slot 2. Their tax rate and tax amount columns are placed much later,
                    // after the fee totals.
                    Map(m => m.WrappingTitle1).Index(c++).Name("ラッピングタイトル1");
                    Map(m => m.WrappingName1).Index(c++).Name("ラッピング名1");
                    Map(m => m.WrappingPrice1).Index(c++).Name("ラッピング料金1");
                    Map(m => m.WrappingIncludeTaxFlag1).Index(c++).Name("ラッピング税込別1");
                    Map(m => m.WrappingType1).Index(c++).Name("ラッピング種類1");
                    Map(m => m.WrappingTitle2).Index(c++).Name("ラッピングタイトル2");
                    Map(m => m.WrappingName2).Index(c++).Name("ラッピング名2");
                    Map(m => m.WrappingPrice2).Index(c++).Name("ラッピング料金2");
                    Map(m => m.WrappingIncludeTaxFlag2).Index(c++).Name("ラッピング税込別2");
                    Map(m => m.WrappingType2).Index(c++).Name("ラッピング種類2");
                    Map(m => m.ShippingTerm).Index(c++).Name("お届け時間帯");
                    Map(m => m.DeliveryDate).Index(c++).Name("お届け日指定");
                    Map(m => m.Operator).Index(c++).Name("担当者");
                    Map(m => m.Memo).Index(c++).Name("ひとことメモ");
                    Map(m => m.MailPlugSentence).Index(c++).Name("メール差込文(お客様へのメッセージ)");
                    Map(m => m.GiftCheckFlag).Index(c++).Name("ギフト配送希望");
                    Map(m => m.Remarks).Index(c++).Name("コメント");
                    Map(m => m.CarrierCode).Index(c++).Name("利用端末");
                    Map(m => m.EmailCarrierCode).Index(c++).Name("メールキャリアコード");
                    Map(m => m.AsurakuFlag).Index(c++).Name("あす楽希望フラグ");
                    Map(m => m.DrugFlag).Index(c++).Name("医薬品受注フラグ");
                    Map(m => m.DealFlag).Index(c++).Name("楽天スーパーDEAL商品受注フラグ");
                    Map(m => m.MembershipType).Index(c++).Name("メンバーシッププログラム受注タイプ");
                    Map(m => m.paymentCharge).Index(c++).Name("決済手数料");
                    Map(m => m.additionalFeeOccurAmountToUser).Index(c++).Name("注文者負担金合計");
                    Map(m => m.additionalFeeOccurAmountToShop).Index(c++).Name("店舗負担金合計");
                    Map(m => m.GoodsTax).Index(c++).Name("外税合計");
                    Map(m => m.paymentChargeTaxRate).Index(c++).Name("決済手数料税率");
                    Map(m => m.WrappingTaxRate1).Index(c++).Name("ラッピング税率1");
                    Map(m => m.WrappingTaxPrice1).Index(c++).Name("ラッピング税額1");
                    Map(m => m.WrappingTaxRate2).Index(c++).Name("ラッピング税率2");
                    Map(m => m.WrappingTaxPrice2).Index(c++).Name("ラッピング税額2");
                    Map(m => m.PackageGoodsTax).Index(c++).Name("送付先外税合計");
                    Map(m => m.postageTaxRate).Index(c++).Name("送付先送料税率");
                    Map(m => m.deliveryTaxRate).Index(c++).Name("送付先代引料税率");
                    Map(m => m.ItemTaxRate).Index(c++).Name("商品税率");
                    Map(m => m.ItemPriceTaxIncl).Index(c++).Name("商品毎税込価格");
                    // The 10%, 8% and 0% groups each add seven columns in the same order: rate,
                    // request amount, tax on the request, total, charge, coupon discount and
                    // points. Keeping that order keeps the three blocks parallel.
                    Map(m => m.taxRate1).Index(c++).Name("10%税率");
                    Map(m => m.reqPrice1).Index(c++).Name("10%請求金額");
                    Map(m => m.reqPriceTax1).Index(c++).Name("10%請求額に対する税額");
                    Map(m => m.totalPrice1).Index(c++).Name("10%合計金額");
                    Map(m => m.paymentCharge1).Index(c++).Name("10%決済手数料");
                    Map(m => m.couponPrice1).Index(c++).Name("10%クーポン割引額");
                    Map(m => m.Point1).Index(c++).Name("10%利用ポイント数");
                    Map(m => m.taxRate2).Index(c++).Name("8%税率");
                    Map(m => m.reqPrice2).Index(c++).Name("8%請求金額");
                    Map(m => m.reqPriceTax2).Index(c++).Name("8%請求額に対する税額");
                    Map(m => m.totalPrice2).Index(c++).Name("8%合計金額");
                    Map(m => m.paymentCharge2).Index(c++).Name("8%決済手数料");
                    Map(m => m.couponPrice2).Index(c++).Name("8%クーポン割引額");
                    Map(m => m.Point2).Index(c++).Name("8%利用ポイント数");
                    Map(m => m.taxRate3).Index(c++).Name("0%税率");
                    Map(m => m.reqPrice3).Index(c++).Name("0%請求金額");
                    Map(m => m.reqPriceTax3).Index(c++).Name("0%請求額に対する税額");
                    Map(m => m.totalPrice3).Index(c++).Name("0%合計金額");
                    Map(m => m.paymentCharge3).Index(c++).Name("0%決済手数料");
                    Map(m => m.couponPrice3).Index(c++).Name("0%クーポン割引額");
                    Map(m => m.Point3).Index(c++).Name("0%利用ポイント数");
                    Map(m => m.ItemIsSingleItemShipping).Index(c++).Name("単品配送フラグ");
                    Map(m => m.PackageDefaultDeliveryCompanyCode).Index(c++).Name("購入時配送会社");
                    Map(m => m.ShippingDetailId).Index(c++).Name("発送明細ID");
                    Map(m => m.ShippingDate).Index(c++).Name("発送日");
                    Map(m => m.shopCouponCode).Index(c++).Name("店舗発行クーポンコード");
                    Map(m => m.shopCouponName).Index(c++).Name("店舗発行クーポン名");
                    Map(m => m.rakutenCouponCode).Index(c++).Name("楽天発行クーポンコード");
                    Map(m => m.rakutenCouponName).Index(c++).Name("楽天発行クーポン名");
                    Map(m => m.cautionDisplayDetailType).Index(c++).Name("警告表示タイプ詳細");
                    // The three SKU columns use differently prefixed property names from the In
                    // package record (SkuVariantId against VariantId), so a value copied between
                    // the two types must be matched by meaning, not by name.
                    Map(m => m.SkuVariantId).Index(c++).Name("SKU管理番号");
                    Map(m => m.SkuMerchantDefinedSkuId).Index(c++).Name("システム連携用SKU番号");
                    Map(m => m.SkuSkuInfo).Index(c++).Name("SKU情報");
                    // These two flags are the last columns. Adding a new Map call at the end keeps
                    // every existing position, while inserting one earlier shifts all later
                    // indexes.
                    Map(m => m.deliveryCertPrgFlag).Index(c++).Name("最強配送フラグ");
                    Map(m => m.oneDayOperationFlag).Index(c++).Name("注文当日出荷フラグ");
                }
            }
            /// <summary>
            /// Most properties are plain auto-properties. Only the five timestamp properties and
            /// DeliveryName have written-out setters that reshape their input, and the
            /// OrderDatetime setter also fills OrderDate and OrderTime.
            /// </summary>
            public class OrderCsv
            {
                public string OrderNumber { get; set; }
                public string OrderProgress { get; set; }
                public string SubStatusId { get; set; }
                public string SubStatusName { get; set; }

                private string _OrderDatetime;
                /// <summary>
                /// Every "T" becomes a space and every "+0900" is removed. Then the first ten
                /// characters go to OrderDate and the eight characters starting at index 11 go to
                /// OrderTime. For an input shaped like YYYY-MM-DDThh:mm:ss+0900, this stores
                /// YYYY-MM-DD hh:mm:ss, with OrderDate YYYY-MM-DD and OrderTime hh:mm:ss. The
                /// cleaned string must be at least 19 characters long for the second Substring
                /// call.
                /// </summary>
                public string OrderDatetime
                {
                    get => _OrderDatetime;
                    set
                    {
                        // A null assignment is skipped rather than stored, so it changes none of
                        // the three fields and cannot erase a value already set.
                        if (value != null)
                        {
                            // Only the literal offset "+0900" is stripped. A timestamp with any
                            // other offset keeps its suffix, which lies past index 18 and so falls
                            // outside the date and time parts taken below.
                            _OrderDatetime = value.Replace("T", " ").Replace("+0900", "");
                            // Writes the backing fields directly and bypasses the OrderDate and
                            // OrderTime setters. A later assignment to either property overwrites
                            // these derived values.
                            _OrderDate = _OrderDatetime.Substring(0, 10);
                            _OrderTime = _OrderDatetime.Substring(11, 8);
                            return;
                        }
                    }
                }
                private string _OrderDate;
                /// <summary>
                /// Holds whichever write came last, either a direct assignment or the value derived
                /// by the OrderDatetime setter.
                /// </summary>
                public string OrderDate { get => _OrderDate; set => _OrderDate = value; }
                private string _OrderTime;
                /// <summary>
                /// Like OrderDate, ends up with the value from whichever came last: a direct
                /// assignment or the OrderDatetime setter.
                /// </summary>
                public string OrderTime { get => _OrderTime; set => _OrderTime = value; }
                public string CancelDueDate { get; set; }
                private string _ShopOrderCfmDatetime;
                /// <summary>
                /// Applies the same "T"-to-space and "+0900" cleanup as OrderDatetime but does not
                /// split the value. A null assignment leaves the previous value in place.
                /// </summary>
                public string ShopOrderCfmDatetime
                {
                    get => _ShopOrderCfmDatetime;
                    set
                    {
                        if (value != null)
                        {
                            _ShopOrderCfmDatetime = value.Replace("T", " ").Replace("+0900", "");
                            return;
                        }
                    }
                }
                private string _OrderFixDatetime;
                /// <summary>
                /// Cleaned the same way as ShopOrderCfmDatetime, and null assignments are likewise
                /// ignored.
                /// </summary>
                public string OrderFixDatetime
                {
                    get => _OrderFixDatetime;
                    set
                    {
                        if (value != null)
                        {
                            _OrderFixDatetime = value.Replace("T", " ").Replace("+0900", "");
                            return;
                        }
                    }
                }
                private string _ShippingInstDatetime;
                /// <summary>
                /// Stores the cleaned timestamp string. A value assigned as null never replaces an
                /// earlier one.
                /// </summary>
                public string ShippingInstDatetime
                {
                    get => _ShippingInstDatetime;
                    set
                    {
                        if (value != null)
                        {
                            _ShippingInstDatetime = value.Replace("T", " ").Replace("+0900", "");
                            return;
                        }
                    }
                }
                private string _ShippingCmplRptDatetime;
                /// <summary>
                /// The last of the five timestamp properties with this cleanup. It keeps the full
                /// date-time string and derives nothing from it.
                /// </summary>
                public string ShippingCmplRptDatetime
                {
                    get => _ShippingCmplRptDatetime;
                    set
                    {
                        if (value != null)
                        {
                            _ShippingCmplRptDatetime = value.Replace("T", " ").Replace("+0900", "");
                            return;
                        }
                    }
                }
                public string SettlementMethod { get; set; }
                public string CardPayType { get; set; }
                public string CardInstallmentDesc { get; set; }
                private string _DeliveryName;
                /// <summary>
                /// Removes every occurrence of the literal marker [特定送料], so "X[特定送料]" is stored as
                /// "X". The value must be non-null, because Replace is called on it directly.
                /// </summary>
                public string DeliveryName { get => _DeliveryName; set => _DeliveryName = value.Replace("[特定送料]", ""); }
                public string DeliveryClass { get; set; }
                public string OrderType { get; set; }
                public string SeveralSenderFlag { get; set; }
                public string EqualSenderFlag { get; set; }
                public string IsolatedIslandFlag { get; set; }
                public string RakutenConfirmFlag { get; set; }
                public string CautionDiaplayType { get; set; }
                public string RakutenMemberFlag { get; set; }
                public string ModifyFlag { get; set; }
                public string GoodsPrice { get; set; }
                public string GoodsTax { get; set; }
                public string PostagePrice { get; set; }
                public string DeliveryPrice { get; set; }
                public string RequestPrice { get; set; }
                public string TotalPrice { get; set; }
                public string UsedPoint { get; set; }
                public string CouponAllTotalPrice { get; set; }
                public string CouponShopPrice { get; set; }
                public string CouponOtherPrice { get; set; }
                public string OrdererZipCode1 { get; set; }
                public string OrdererZipCode2 { get; set; }
                public string OrdererPrefecture { get; set; }
                public string OrdererCity { get; set; }
                public string OrdererSubAddress { get; set; }
                public string OrdererFamilyName { get; set; }
                public string OrdererFirstName { get; set; }
                public string OrdererFamilyNameKana { get; set; }
                public string OrdererFirstNameKana { get; set; }
                public string OrdererPhoneNumber1 { get; set; }
                public string OrdererPhoneNumber2 { get; set; }
                public string OrdererPhoneNumber3 { get; set; }
                public string OrdererEmailAddress { get; set; }
                public string OrdererSex { get; set; }
                public string ReserveNumber { get; set; }
                public string ReserveDeliveryCount { get; set; }
                /// <summary>
                /// Bound to the package ID column at its fixed position in OrderCsvMap and stored
                /// unchanged.
                /// </summary>
                public string PackageBascketId { get; set; }
                public string PackagePostagePrice { get; set; }
                public string PackageDeliveryPrice { get; set; }
                public string PackageGoodsTax { get; set; }
                public string PackageGoodsPrice { get; set; }
                public string PackageTotalPrice { get; set; }
                public string PackageNoshi { get; set; }
                public string SenderZipCode1 { get; set; }
                public string SenderZipCode2 { get; set; }
                public string SenderPrefecture { get; set; }
                public string SenderCity { get; set; }
                public string SenderSubAddress { get; set; }
                public string SenderFamilyName { get; set; }
                public string SenderFirstName { get; set; }
                public string SenderFamilyNameKana { get; set; }
                public string SenderFirstNameKana { get; set; }
                public string SenderPhoneNumber1 { get; set; }
                public string SenderPhoneNumber2 { get; set; }
                public string SenderPhoneNumber3 { get; set; }
                public string ItemItemDetailId { get; set; }
                public string ItemItemId { get; set; }
                public string ItemItemName { get; set; }
                public string ItemItemNumber { get; set; }
                public string ItemManageNumber { get; set; }
                public string ItemPrice { get; set; }
                public string ItemUnits { get; set; }
                public string ItemIncludePostageFlag { get; set; }
                public string ItemIncludeTaxFlag { get; set; }
                public string ItemIncludeCashOnDeliveryPostageFlag { get; set; }
                public string ItemSelectedChoice { get; set; }
                public string ItemPointRate { get; set; }
                public string ItemDelvdateInfo { get; set; }
                public string ItemInventoryType { get; set; }
                public string WrappingTitle1 { get; set; }
                public string WrappingName1 { get; set; }
                public string WrappingPrice1 { get; set; }
                public string WrappingIncludeTaxFlag1 { get; set; }
                public string WrappingType1 { get; set; }
                public string WrappingTitle2 { get; set; }
                public string WrappingName2 { get; set; }
                public string WrappingPrice2 { get; set; }
                public string WrappingIncludeTaxFlag2 { get; set; }
                public string WrappingType2 { get; set; }
                public string ShippingTerm { get; set; }
                public string DeliveryDate { get; set; }
                public string Operator { get; set; }
                public string Memo { get; set; }
                public string MailPlugSentence { get; set; }
                public string GiftCheckFlag { get; set; }
                public string Remarks { get; set; }
                public string CarrierCode { get; set; }
                public string EmailCarrierCode { get; set; }
                public string AsurakuFlag { get; set; }
                public string DrugFlag { get; set; }
                public string DealFlag { get; set; }
                public string MembershipType { get; set; }
                public string paymentCharge { get; set; }
                public string additionalFeeOccurAmountToUser { get; set; }
                public string additionalFeeOccurAmountToShop { get; set; }
                public string paymentChargeTaxRate { get; set; }
                public string WrappingTaxRate1 { get; set; }
                public string WrappingTaxPrice1 { get; set; }
                public string WrappingTaxRate2 { get; set; }
                public string WrappingTaxPrice2 { get; set; }
                public string postageTaxRate { get; set; }
                public string deliveryTaxRate { get; set; }
                public string ItemTaxRate { get; set; }
                public string ItemPriceTaxIncl { get; set; }
                public string taxRate1 { get; set; }
                public string reqPrice1 { get; set; }
                public string reqPriceTax1 { get; set; }
                public string totalPrice1 { get; set; }
                public string paymentCharge1 { get; set; }
                public string couponPrice1 { get; set; }
                public string Point1 { get; set; }
                public string taxRate2 { get; set; }
                public string reqPrice2 { get; set; }
                public string reqPriceTax2 { get; set; }
                public string totalPrice2 { get; set; }
                public string paymentCharge2 { get; set; }
                public string couponPrice2 { get; set; }
                public string Point2 { get; set; }
                public string taxRate3 { get; set; }
                public string reqPrice3 { get; set; }
                public string reqPriceTax3 { get; set; }
                public string totalPrice3 { get; set; }
                public string paymentCharge3 { get; set; }
                public string couponPrice3 { get; set; }
                public string Point3 { get; set; }
                /// <summary>
                /// A plain property here. Unlike in the shipping records, an empty value stays an
                /// empty string rather than becoming null.
                /// </summary>
                public string ShippingDetailId { get; set; }
                public string ShippingDate { get; set; }
                public string ItemIsSingleItemShipping { get; set; }
                public string PackageDefaultDeliveryCompanyCode { get; set; }
                public string shopCouponCode { get; set; }
                public string shopCouponName { get; set; }
                public string rakutenCouponCode { get; set; }
                public string rakutenCouponName { get; set; }
                public string cautionDisplayDetailType { get; set; }
                public string SkuVariantId { get; set; }
                public string SkuMerchantDefinedSkuId { get; set; }
                public string SkuSkuInfo { get; set; }
                /// <summary>
                /// Stored as an unparsed string like the other flags in this record, so any
                /// comparison against it is a string comparison.
                /// </summary>
                public string deliveryCertPrgFlag { get; set; }
                public string oneDayOperationFlag { get; set; }
            }
        }
    }
}
