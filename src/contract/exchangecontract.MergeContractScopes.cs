using System;
using Ldcommon;
using LdAddon;
using BLL;

namespace contract
{
    public partial class exchangecontract : BllDisposable
    {
        /// <summary>
        /// Holds every argument Mergecontractstt needs so the call can run later, for example on a
        /// background thread. Each field is read only when RunMerge runs, so a change made after
        /// setup and before the run is what the merge sees.
        /// </summary>
        private sealed class MergeContractScopeOne
        {
            /// <summary>
            /// Owner must be set before RunMerge is called, or the call throws
            /// NullReferenceException. The holders never check it.
            /// </summary>
            public exchangecontract Owner;
            public Ldcommon.ldclasslibrary CommonLibrary;
            public string TextOne;
            public string TextTwo;
            public string TextThree;
            public string TextFour;
            public string TextFive;
            public string TextSix;
            public string TextSeven;
            public string TextEight;
            public string TextNine;
            /// <summary>
            /// In this variant StartDate is the only date set, and it is passed three times: once
            /// in its own place and twice at the end of the call.
            /// </summary>
            public DateTime StartDate;
            public int CountOne;
            public int CountTwo;
            public int CountThree;
            public bool Flag;
            public string TextTen;
            public string TextEleven;
            public int CountFour;
            public int CountFive;
            public double AmountOne;
            public double AmountTwo;
            public int CountSix;
            public int CountSeven;
            public int CountEight;
            public string TextTwelve;
            public LdAddon.ldclasslibrary AddonLibrary;
            public string TextThirteen;
            public int CountNine;
            public string TextFourteen;
            public string TextFifteen;
            public int CountTen;

            internal void RunMerge()
            {
                // The last seven arguments are fixed here: an empty string, three zeros and false,
                // with StartDate passed for both trailing date parameters. Adding a field for any
                // of them changes what this variant sends.
                Owner.Mergecontractstt(CommonLibrary, TextOne, TextTwo, TextThree, TextFour, TextFive, TextSix, TextSeven, TextEight, TextNine, StartDate, CountOne, CountTwo, CountThree, Flag, TextTen, TextEleven, CountFour, CountFive, AmountOne, AmountTwo, CountSix, CountSeven, CountEight, TextTwelve, AddonLibrary, TextThirteen, CountNine, TextFourteen, TextFifteen, CountTen, "", 0, 0, 0, false, StartDate, StartDate);
            }
        }

        /// <summary>
        /// Same inputs as MergeContractScopeOne plus ExtraText, three extra counts and EndDate,
        /// which fill the trailing parameters that the first variant fixes to constants.
        /// </summary>
        private sealed class MergeContractScopeTwo
        {
            public exchangecontract Owner;
            public Ldcommon.ldclasslibrary CommonLibrary;
            public string TextOne;
            public string TextTwo;
            public string TextThree;
            public string TextFour;
            public string TextFive;
            public string TextSix;
            public string TextSeven;
            public string TextEight;
            public string TextNine;
            public DateTime StartDate;
            public int CountOne;
            public int CountTwo;
            public int CountThree;
            public bool Flag;
            public string TextTen;
            public string TextEleven;
            public int CountFour;
            public int CountFive;
            public double AmountOne;
            public double AmountTwo;
            public int CountSix;
            public int CountSeven;
            public int CountEight;
            public string TextTwelve;
            public LdAddon.ldclasslibrary AddonLibrary;
            public string TextThirteen;
            public int CountNine;
            public string TextFourteen;
            public string TextFifteen;
            public int CountTen;
            public string ExtraText;
            public int ExtraCountOne;
            public int ExtraCountTwo;
            public int ExtraCountThree;
            public DateTime EndDate;

            /// <summary>
            /// Here the flag after ExtraCountThree is still always false. EndDate, not StartDate,
            /// goes to both trailing date parameters, so a default EndDate of DateTime.MinValue
            /// reaches the merge unchanged.
            /// </summary>
            internal void RunMerge()
            {
                Owner.Mergecontractstt(CommonLibrary, TextOne, TextTwo, TextThree, TextFour, TextFive, TextSix, TextSeven, TextEight, TextNine, StartDate, CountOne, CountTwo, CountThree, Flag, TextTen, TextEleven, CountFour, CountFive, AmountOne, AmountTwo, CountSix, CountSeven, CountEight, TextTwelve, AddonLibrary, TextThirteen, CountNine, TextFourteen, TextFifteen, CountTen, ExtraText, ExtraCountOne, ExtraCountTwo, ExtraCountThree, false, EndDate, EndDate);
            }
        }

        /// <summary>
        /// Field for field the same as MergeContractScopeTwo, and RunMerge makes an identical call.
        /// Keep the two in step when the Mergecontractstt signature changes.
        /// </summary>
        private sealed class MergeContractScopeThree
        {
            public exchangecontract Owner;
            public Ldcommon.ldclasslibrary CommonLibrary;
            public string TextOne;
            public string TextTwo;
            public string TextThree;
            public string TextFour;
            public string TextFive;
            public string TextSix;
            public string TextSeven;
            public string TextEight;
            public string TextNine;
            public DateTime StartDate;
            public int CountOne;
            public int CountTwo;
            public int CountThree;
            public bool Flag;
            public string TextTen;
            public string TextEleven;
            public int CountFour;
            public int CountFive;
            public double AmountOne;
            public double AmountTwo;
            public int CountSix;
            public int CountSeven;
            public int CountEight;
            public string TextTwelve;
            public LdAddon.ldclasslibrary AddonLibrary;
            public string TextThirteen;
            public int CountNine;
            public string TextFourteen;
            public string TextFifteen;
            public int CountTen;
            public string ExtraText;
            public int ExtraCountOne;
            public int ExtraCountTwo;
            public int ExtraCountThree;
            public DateTime EndDate;

            internal void RunMerge()
            {
                Owner.Mergecontractstt(CommonLibrary, TextOne, TextTwo, TextThree, TextFour, TextFive, TextSix, TextSeven, TextEight, TextNine, StartDate, CountOne, CountTwo, CountThree, Flag, TextTen, TextEleven, CountFour, CountFive, AmountOne, AmountTwo, CountSix, CountSeven, CountEight, TextTwelve, AddonLibrary, TextThirteen, CountNine, TextFourteen, TextFifteen, CountTen, ExtraText, ExtraCountOne, ExtraCountTwo, ExtraCountThree, false, EndDate, EndDate);
            }
        }
    }
}
