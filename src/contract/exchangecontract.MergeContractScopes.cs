/*
 * Three nested holder classes each collect the inputs for one call to the owning
 * exchangecontract's Mergecontractstt as public fields, and their RunMerge methods forward those
 * fields by position in one fixed order. A caller fills the fields, sets Owner, and then calls
 * RunMerge; nothing is validated or converted on the way. Any field left unset reaches the merge
 * at its default: null for strings and library objects, zero for numbers, false for the bool, and
 * DateTime.MinValue for dates. The variants differ only in the trailing arguments, which the first
 * fixes to constants and the other two take from fields.
 */
using System;
using Ldcommon;
using LdAddon;
using BLL;

namespace contract
{
    public partial class exchangecontract : BllDisposable
    {
        /// <summary>
        /// This variant lacks Buysellindicator, the three extra int flags and EndDate, so RunMerge
        /// supplies constants in those argument positions.
        /// </summary>
        private sealed class MergeContractScopeOne
        {
            /// <summary>
            /// RunMerge calls Mergecontractstt through Owner, so it must be assigned before the
            /// call; if it is null the call throws NullReferenceException.
            /// </summary>
            public exchangecontract Owner;
            /// <summary>
            /// Both Ldcommon and LdAddon are imported and each defines an ldclasslibrary, so the
            /// namespace qualifier is needed to tell the two library fields apart.
            /// </summary>
            public Ldcommon.ldclasslibrary CommonLibrary;
            public string Cashsettlementfilter;
            public string Fosettlementfilter;
            public string Settlementfilter;
            public string Ledgerfilter;
            public string Digitalfilter;
            public string ContractFilter;
            public string Billchargesfilter;
            public string Clientfilter;
            public string Exchangefilter;
            /// <summary>
            /// In this variant Transactiondate is the only date set, and it is passed three times: once
            /// in its own place and twice at the end of the call.
            /// </summary>
            public DateTime Transactiondate;
            /// <summary>
            /// These int options are forwarded as they are, so a value other than 0 or 1 reaches
            /// the merge unchanged.
            /// </summary>
            public int Printbouncedcontract;
            public int Onlyfailures;
            public int Angleselection;
            public bool Contbillcombine;
            public string ExchangeOperation;
            public string Scripfilter;
            public int Sortorder;
            public int Entirecontract;
            /// <summary>
            /// The contract number range is forwarded without checks, so a start greater than the
            /// end, or a fractional value, is passed as given.
            /// </summary>
            public double Startcontractno;
            public double Endcontractno;
            public int Ignoresubbroker;
            public int Ignoreeconfirm;
            public int IgnoreFamily;
            public string Cliinstfilter;
            public LdAddon.ldclasslibrary AddonLibrary;
            public string InclFilter;
            public int Ignoreinstitution;
            /// <summary>
            /// The client code bounds are passed through unchecked; any ordering or null handling
            /// is left to Mergecontractstt.
            /// </summary>
            public string Startclientcode;
            public string Endclientcode;
            public int Globalcontract;

            internal void RunMerge()
            {
                // The last seven arguments are fixed here: an empty string, three zeros and false,
                // with Transactiondate passed for both trailing date parameters. Adding a field for any
                // of them changes what this variant sends.
                Owner.Mergecontractstt(CommonLibrary, Cashsettlementfilter, Fosettlementfilter, Settlementfilter, Ledgerfilter, Digitalfilter, ContractFilter, Billchargesfilter, Clientfilter, Exchangefilter, Transactiondate, Printbouncedcontract, Onlyfailures, Angleselection, Contbillcombine, ExchangeOperation, Scripfilter, Sortorder, Entirecontract, Startcontractno, Endcontractno, Ignoresubbroker, Ignoreeconfirm, IgnoreFamily, Cliinstfilter, AddonLibrary, InclFilter, Ignoreinstitution, Startclientcode, Endclientcode, Globalcontract, "", 0, 0, 0, false, Transactiondate, Transactiondate);
            }
        }

        /// <summary>
        /// Same inputs as MergeContractScopeOne plus Buysellindicator, three extra flags and EndDate,
        /// which fill the trailing parameters that the first variant fixes to constants.
        /// </summary>
        private sealed class MergeContractScopeTwo
        {
            public exchangecontract Owner;
            public Ldcommon.ldclasslibrary CommonLibrary;
            public string Cashsettlementfilter;
            public string Fosettlementfilter;
            public string Settlementfilter;
            public string Ledgerfilter;
            public string Digitalfilter;
            public string ContractFilter;
            public string Billchargesfilter;
            public string Clientfilter;
            public string Exchangefilter;
            public DateTime Transactiondate;
            public int Printbouncedcontract;
            public int Onlyfailures;
            public int Angleselection;
            public bool Contbillcombine;
            public string ExchangeOperation;
            public string Scripfilter;
            public int Sortorder;
            public int Entirecontract;
            public double Startcontractno;
            public double Endcontractno;
            public int Ignoresubbroker;
            public int Ignoreeconfirm;
            public int IgnoreFamily;
            public string Cliinstfilter;
            public LdAddon.ldclasslibrary AddonLibrary;
            public string InclFilter;
            public int Ignoreinstitution;
            public string Startclientcode;
            public string Endclientcode;
            public int Globalcontract;
            /// <summary>
            /// Buysellindicator fills the position where the first variant passes an empty string,
            /// so leaving it null sends null rather than "".
            /// </summary>
            public string Buysellindicator;
            /// <summary>
            /// These three int flags take the positions where the first variant passes zeros;
            /// setting all three to 0 reproduces its values there.
            /// </summary>
            public int Enableclearcorp;
            public int ExcludeGstclients;
            public int OnlyQrcodeclients;
            public DateTime EndDate;

            /// <summary>
            /// Here the flag after OnlyQrcodeclients is still always false. EndDate, not Transactiondate,
            /// goes to both trailing date parameters, so a default EndDate of DateTime.MinValue
            /// reaches the merge unchanged.
            /// </summary>
            internal void RunMerge()
            {
                // Arguments are matched by position only, and neighbouring fields often share a
                // type, so swapping two of them, such as two of the int flags, still compiles but
                // changes what the merge receives.
                Owner.Mergecontractstt(CommonLibrary, Cashsettlementfilter, Fosettlementfilter, Settlementfilter, Ledgerfilter, Digitalfilter, ContractFilter, Billchargesfilter, Clientfilter, Exchangefilter, Transactiondate, Printbouncedcontract, Onlyfailures, Angleselection, Contbillcombine, ExchangeOperation, Scripfilter, Sortorder, Entirecontract, Startcontractno, Endcontractno, Ignoresubbroker, Ignoreeconfirm, IgnoreFamily, Cliinstfilter, AddonLibrary, InclFilter, Ignoreinstitution, Startclientcode, Endclientcode, Globalcontract, Buysellindicator, Enableclearcorp, ExcludeGstclients, OnlyQrcodeclients, false, EndDate, EndDate);
            }
        }

        /// <summary>
        /// This class has the same fields as MergeContractScopeTwo and calls Mergecontractstt with
        /// the same argument list, so both variants produce identical calls from identical field
        /// values; an edit to one is not carried over to the other.
        /// </summary>
        private sealed class MergeContractScopeThree
        {
            /// <summary>
            /// Owner must be set before RunMerge, because the call is made through it.
            /// </summary>
            public exchangecontract Owner;
            public Ldcommon.ldclasslibrary CommonLibrary;
            public string Cashsettlementfilter;
            public string Fosettlementfilter;
            public string Settlementfilter;
            public string Ledgerfilter;
            public string Digitalfilter;
            public string ContractFilter;
            public string Billchargesfilter;
            public string Clientfilter;
            public string Exchangefilter;
            public DateTime Transactiondate;
            public int Printbouncedcontract;
            public int Onlyfailures;
            public int Angleselection;
            public bool Contbillcombine;
            public string ExchangeOperation;
            public string Scripfilter;
            public int Sortorder;
            public int Entirecontract;
            public double Startcontractno;
            public double Endcontractno;
            public int Ignoresubbroker;
            public int Ignoreeconfirm;
            public int IgnoreFamily;
            public string Cliinstfilter;
            public LdAddon.ldclasslibrary AddonLibrary;
            public string InclFilter;
            public int Ignoreinstitution;
            public string Startclientcode;
            public string Endclientcode;
            public int Globalcontract;
            public string Buysellindicator;
            public int Enableclearcorp;
            public int ExcludeGstclients;
            public int OnlyQrcodeclients;
            /// <summary>
            /// As in the second variant, EndDate alone feeds both trailing date parameters;
            /// Transactiondate only fills its earlier position, so for a single-day run both dates
            /// must be set to the same value.
            /// </summary>
            public DateTime EndDate;

            internal void RunMerge()
            {
                // The flag after OnlyQrcodeclients is fixed to false here as well, so no field of
                // this class can change that argument.
                Owner.Mergecontractstt(CommonLibrary, Cashsettlementfilter, Fosettlementfilter, Settlementfilter, Ledgerfilter, Digitalfilter, ContractFilter, Billchargesfilter, Clientfilter, Exchangefilter, Transactiondate, Printbouncedcontract, Onlyfailures, Angleselection, Contbillcombine, ExchangeOperation, Scripfilter, Sortorder, Entirecontract, Startcontractno, Endcontractno, Ignoresubbroker, Ignoreeconfirm, IgnoreFamily, Cliinstfilter, AddonLibrary, InclFilter, Ignoreinstitution, Startclientcode, Endclientcode, Globalcontract, Buysellindicator, Enableclearcorp, ExcludeGstclients, OnlyQrcodeclients, false, EndDate, EndDate);
            }
        }
    }
}
