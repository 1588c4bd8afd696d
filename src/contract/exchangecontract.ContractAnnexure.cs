/*
 * Builds one long Oracle query from fixed text fragments, the firm number, the financial year and
 * the caller's settlement and client filters, runs it on the caller's open connection and returns
 * the rows as a DataTable. ContractAnnexure first checks the connection, the process bitness and
 * the filters, and reports each failure by setting gcErrormessage and returning null. The query
 * text is built in sections, and each section ends with the firm number, one settlement filter and
 * the client code. Errors while building or filling are logged along with whatever query text was
 * built so far. Every exit path disposes the adapter and connection held on loLdcommon and sets
 * both to null, so the caller must supply a fresh open connection before each call.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Ldcommon;
using Loader;
using Oracle.ManagedDataAccess.Client;

namespace contract
{
    #region exchangecontract
    public partial class exchangecontract : BLL.BllDisposable
    {
        /// <summary>
        /// Returns the filled table on success, or null with gcErrormessage set on any failure. The
        /// customer cash and customer FO filters are not validated and are appended as given, even
        /// when empty.
        /// </summary>
        public DataTable ContractAnnexure(ldclasslibrary loLdcommon, string tcCashsettlementfilter, string tcFosettlementfilter, string tcSettlementfilter, string tcClientfilter, string tcCustCashsettlementfilter, string tcCustFosettlementfilter)
        {
            // Declared outside the try so the catch block can pass the query text built up to the
            // point of failure to the error log.
            string lcStr = string.Empty;
            try
            {
                // The method never opens the connection itself, so it must already be open. This
                // early return still runs the finally block, which disposes the connection.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = _873b7e81e1e183775a985760e60b4261f77954c29094712ee692e123a002cfbbfe2ffd1bdf403142ce67d283ca518ba02a5a6c9bab7d40fb372daae27a9b0db0;
                    return null;
                }
                // Rejects a 32-bit process running on a 64-bit OS, and closes the connection
                // before returning.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = _a5d757c864c9e8b46db83d695b9afd951fb4feecc628ec3ed902b85ec198fc92d7c68c1238f72e0ec0471d6ae6bfb085b4e430c88e37dd59eb427d41536baef0;
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                // This error is raised only when both the cash and the FO filter are empty. Either
                // one alone is enough to continue.
                if (string.IsNullOrEmpty(tcCashsettlementfilter))
                {
                    if (string.IsNullOrEmpty(tcFosettlementfilter))
                    {
                        loLdcommon.gcErrormessage = _98472e2cbeb1c47b74da9da54439acaea82635123db66cf1f175b5838049cb49374ba27857c6fc6b;
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return null;
                    }
                }
                // Whichever of the two filters was empty gets a fixed default here, before any
                // query text is built.
                if (string.IsNullOrEmpty(tcCashsettlementfilter))
                {
                    tcCashsettlementfilter = _825ed3f30c4c4bcb67b7bdeb6f056cbfe811010f5f3bf857de57126bcd8e1edd;
                }

                if (string.IsNullOrEmpty(tcFosettlementfilter))
                {
                    tcFosettlementfilter = _a5245fc7b99cb10d77cae656d977b05ffd0524db899b13ce5d2555a42cad97bc;
                }

                // Checks again after the defaults are applied, and is the only check that makes
                // tcSettlementfilter required.
                if (string.IsNullOrEmpty(tcCashsettlementfilter) || string.IsNullOrEmpty(tcFosettlementfilter) || string.IsNullOrEmpty(tcSettlementfilter))
                {
                    loLdcommon.gcErrormessage = _41aa85bec5a20f5469b5dc31b28db4ce21cdb09b22a6f52b4b143823299008365aacb0559594b4e7;
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                // Both filters stay empty when tcClientfilter is blank, so the last two query
                // sections add no client condition. A null tcClientfilter makes Trim throw, which
                // falls into the catch and returns null.
                string lcClientfilter = string.Empty;
                string lcCustfilter = string.Empty;
                if (tcClientfilter.Trim() != string.Empty)
                {
                    // When the marker text is present, the caller's filter goes in unchanged
                    // between a prefix and the shared suffix. The two prefixes differ, so the
                    // client and customer sections get different leading text around the same
                    // filter.
                    if (tcClientfilter.Contains(_c3f43b019aeb93bf537f43e1fed21bcdbc8a6f0c16b3577b81c5598f16b0cc38))
                    {
                        lcClientfilter = _3144602820884b900815388ee644261c4c41e573c9d89c74cff69191189907de + tcClientfilter + _1048512ec033da3e23a7c7bcb118d8367bb8be9a8c3ba5e4167618e7e368728d;
                        lcCustfilter = _14da5aef55ff5ef220b8bbf21fcf603ab4dc97736e88b576a9193595c70483b1 + tcClientfilter + _1048512ec033da3e23a7c7bcb118d8367bb8be9a8c3ba5e4167618e7e368728d;
                    }
                    else
                    {
                        // Otherwise one substring of the filter is replaced before wrapping. The
                        // replacement text differs between lcClientfilter and lcCustfilter, but
                        // both end with the same suffix.
                        lcClientfilter = _8b31e49f22180703ab357b91a3bf2fa63b0812d497721b48e59aff51c7eb6cbd + tcClientfilter.Replace(_fe1c2a28bf4419ae7355a0feb3a788bd04edb7b852c453eb2bbb3bf847a2ecd2, _2b7f139f8298a96564a59147cdc74b047db60dc68692e841da68c3cf6210645b) + _1048512ec033da3e23a7c7bcb118d8367bb8be9a8c3ba5e4167618e7e368728d;
                        lcCustfilter = _4e8621b8c697a8ac1e032082d6fa6829ad8d50738e87f35f525199f382a09793 + tcClientfilter.Replace(_fe1c2a28bf4419ae7355a0feb3a788bd04edb7b852c453eb2bbb3bf847a2ecd2, _caee0f50e03ace6665c568fc738f011243f9856f455225ec68853abbd7325df3) + _1048512ec033da3e23a7c7bcb118d8367bb8be9a8c3ba5e4167618e7e368728d;
                    }

                }
                // The same client code text is used in all four query sections, so changing it
                // here changes all of them.
                string lcClientcode = _0c22b8c252c1c10e9586ac67276542f07d5917a67b5ee62430454ce72cd28d76;
                DataTable loDt = new DataTable();

                // First section: fixed fragments, then the firm number, the customer cash filter
                // and the client code.
                lcStr += _f2a412d32ed22d4e7d633fd3ec87248ab09646d6d32b25a24f8976512f58ece9;
                lcStr += _7c47c471f8bb926c17f38e144831f199782fa67bdcd4c64674ab9e1ddcd6bca692697fd1a8edb87f;
                lcStr += _653f2f1618c1bb30c2f47e75583e2403ab00607f261f2604bc43b6d3de82d481109bf8b7499c9569;
                lcStr += _6e96f0635b0c7b6d6d82350b55016705b8ee5af9f7ab019dbdfec0ab38d95ed6044a448b9cd57ae9;

                // The firm number and the customer cash filter are pasted in as given, with no
                // quoting or escaping, so their text must fit the surrounding query.
                lcStr = lcStr + _27a7d41f3faf878cf787d0378a8fb809c508185060d05b171c325a84fa822474a2e522ab60501ad0 + loLdcommon.gcFirmnumber + _139459cae5c5e0ac6d5fabc4ca65b16315a9929adeaf26f1cfcb000f0bb43193 + tcCustCashsettlementfilter;
                lcStr = lcStr + _59606e562a91f28d5669de6363ca5ab4e8ec9661523085f80bd2491ab1cbb888 + lcClientcode + _139459cae5c5e0ac6d5fabc4ca65b16315a9929adeaf26f1cfcb000f0bb43193;

                // Second section, with the same shape as the first, using the customer FO filter.
                lcStr += _171cacb2f050f466d21491ac26bd6ec860b1bd1dac036f455ac49a56cf34b357381777a361d547dc;
                lcStr += _3bf801c15ef478a493344f18d6b4e38fde25e4585bb23f52f31f3d9f8b38c671ccb2594275d6c8e5;
                lcStr += _da636fbcf6a939b3d542f37cc4fd7b24c347529419aef51f0358c06a276ddead31f6c38466f9f920;
                lcStr += _6a2a07c66c526032e5aef5a92394ceec22e0a110d6a78c7b8b9e230d67102d7affe3b05e881cf01f;
                lcStr = lcStr + _7fa2d49d1ec5ec88467b51056021ce7e4938493c822bc11ecb45c13757af67a819c41e3d502f9468 + loLdcommon.gcFirmnumber + _139459cae5c5e0ac6d5fabc4ca65b16315a9929adeaf26f1cfcb000f0bb43193 + tcCustFosettlementfilter;
                lcStr = lcStr + _6449f9f84c4dde3e987e40f166ef11583ae726649101ddea2c7e552fdc825bc7 + lcClientcode + _139459cae5c5e0ac6d5fabc4ca65b16315a9929adeaf26f1cfcb000f0bb43193;

                // Third and longest section, built from StringTable fragments looked up by number.
                // They are appended in the order shown, and that order is the order of the query
                // text, so moving a call changes the query.
                lcStr += StringTable.GetString(561441);
                lcStr += StringTable.GetString(477417);
                lcStr += StringTable.GetString(2098224);
                lcStr += StringTable.GetString(477494);
                lcStr += StringTable.GetString(1017001);
                lcStr += StringTable.GetString(2098484);
                lcStr += StringTable.GetString(2098535);
                lcStr += StringTable.GetString(477567);
                lcStr += StringTable.GetString(477638);
                lcStr += StringTable.GetString(477713);
                lcStr += StringTable.GetString(477776);
                // The firm number and financial year from loLdcommon are spliced between fixed
                // fragments. The fourth section repeats the same pair.
                lcStr = lcStr + StringTable.GetString(1680579) + loLdcommon.gcFirmnumber + StringTable.GetString(263131);
                lcStr = lcStr + StringTable.GetString(288774) + loLdcommon.gcFinancialyear + StringTable.GetString(263131);
                lcStr += StringTable.GetString(2098588);
                lcStr += StringTable.GetString(2098713);
                lcStr += StringTable.GetString(2098847);
                lcStr += StringTable.GetString(2098968);
                lcStr += StringTable.GetString(289279);
                lcStr += StringTable.GetString(2099081);
                lcStr += StringTable.GetString(289522);
                lcStr += StringTable.GetString(67704);
                lcStr += StringTable.GetString(2099245);
                lcStr += StringTable.GetString(289752);
                lcStr += StringTable.GetString(2099372);
                lcStr += StringTable.GetString(2099510);
                lcStr += StringTable.GetString(2099631);
                lcStr += StringTable.GetString(2099740);
                lcStr += StringTable.GetString(2099865);
                lcStr += StringTable.GetString(2099986);
                lcStr += StringTable.GetString(2100105);
                lcStr += StringTable.GetString(290502);
                lcStr += StringTable.GetString(2100222);
                lcStr += StringTable.GetString(2100345);
                lcStr += StringTable.GetString(1987257);
                lcStr += StringTable.GetString(2100458);
                lcStr += StringTable.GetString(2100499);
                lcStr += StringTable.GetString(1021583);
                lcStr += StringTable.GetString(962908);
                lcStr += StringTable.GetString(478548);
                lcStr += StringTable.GetString(478254);
                lcStr += StringTable.GetString(478321);
                lcStr += StringTable.GetString(2100606);
                lcStr += StringTable.GetString(479253);
                lcStr += StringTable.GetString(479288);
                lcStr += StringTable.GetString(479389);
                lcStr += StringTable.GetString(479504);
                lcStr += StringTable.GetString(479627);
                lcStr += StringTable.GetString(479696);
                lcStr += StringTable.GetString(479793);
                lcStr += StringTable.GetString(1692562);
                lcStr += StringTable.GetString(2100733);
                lcStr += StringTable.GetString(2100826);
                lcStr += StringTable.GetString(2100913);
                lcStr += StringTable.GetString(2100978);
                lcStr += StringTable.GetString(2101085);
                lcStr += StringTable.GetString(969455);
                lcStr += StringTable.GetString(2101200);
                lcStr += StringTable.GetString(2101295);
                lcStr += StringTable.GetString(479884);
                lcStr += StringTable.GetString(480256);
                lcStr += StringTable.GetString(480044);
                lcStr += StringTable.GetString(480339);
                lcStr += StringTable.GetString(480428);
                lcStr += StringTable.GetString(480497);
                lcStr += StringTable.GetString(480594);
                lcStr += StringTable.GetString(2101384);
                lcStr += StringTable.GetString(2101505);
                // This section closes with the firm number, the cash settlement filter (possibly a
                // default), the client code and lcClientfilter. lcClientfilter is empty when no
                // client filter was given.
                lcStr = lcStr + _ec5389aa2555956072f29520de56a21e02bb39aaa6e66c4d06b1ddc34fc8bb5536d6a87a1cc3fdd6 + loLdcommon.gcFirmnumber + _139459cae5c5e0ac6d5fabc4ca65b16315a9929adeaf26f1cfcb000f0bb43193 + tcCashsettlementfilter;
                lcStr = lcStr + _4ca20bdb2fd266daadd8db1163b6fee31c05c79fb0cb365c7726552c333b8b43 + lcClientcode + _139459cae5c5e0ac6d5fabc4ca65b16315a9929adeaf26f1cfcb000f0bb43193 + lcClientfilter;

                // Fourth section. It reuses many of the third section's fragment numbers, with
                // some swapped for others, and draws on the FO filter instead of the cash filter.
                lcStr += StringTable.GetString(480904);
                lcStr += StringTable.GetString(481074);
                lcStr += StringTable.GetString(2101632);
                lcStr += StringTable.GetString(1672496);
                lcStr += StringTable.GetString(2101655);
                lcStr += StringTable.GetString(582202);
                lcStr += StringTable.GetString(1017001);
                lcStr += StringTable.GetString(2101913);
                lcStr += StringTable.GetString(2102000);
                lcStr += StringTable.GetString(582279);
                lcStr += StringTable.GetString(477638);
                lcStr += StringTable.GetString(582354);
                lcStr += StringTable.GetString(582421);
                lcStr = lcStr + StringTable.GetString(1680579) + loLdcommon.gcFirmnumber + StringTable.GetString(263131);
                lcStr = lcStr + StringTable.GetString(288774) + loLdcommon.gcFinancialyear + StringTable.GetString(263131);
                lcStr += StringTable.GetString(2102083);
                lcStr += StringTable.GetString(2102213);
                lcStr += StringTable.GetString(2102351);
                lcStr += StringTable.GetString(2102476);
                lcStr += StringTable.GetString(289279);
                lcStr += StringTable.GetString(2099081);
                lcStr += StringTable.GetString(289522);
                lcStr += StringTable.GetString(67704);
                lcStr += StringTable.GetString(2102593);
                lcStr += StringTable.GetString(289752);
                lcStr += StringTable.GetString(2102725);
                lcStr += StringTable.GetString(2099510);
                lcStr += StringTable.GetString(2099631);
                lcStr += StringTable.GetString(2099740);
                lcStr += StringTable.GetString(2102867);
                lcStr += StringTable.GetString(2102992);
                lcStr += StringTable.GetString(2103115);
                lcStr += StringTable.GetString(290502);
                lcStr += StringTable.GetString(2100222);
                lcStr += StringTable.GetString(2103236);
                lcStr += StringTable.GetString(1987257);
                lcStr += StringTable.GetString(2100458);
                lcStr += StringTable.GetString(2103353);
                lcStr += StringTable.GetString(2103456);
                lcStr += StringTable.GetString(968729);
                lcStr += StringTable.GetString(582798);
                lcStr += StringTable.GetString(582488);
                lcStr += StringTable.GetString(582559);
                lcStr += StringTable.GetString(2103551);
                lcStr += StringTable.GetString(969081);
                lcStr += StringTable.GetString(969124);
                lcStr += StringTable.GetString(969217);
                lcStr += StringTable.GetString(584057);
                lcStr += StringTable.GetString(479627);
                lcStr += StringTable.GetString(2103683);
                lcStr += StringTable.GetString(584281);
                lcStr += StringTable.GetString(1692562);
                lcStr += StringTable.GetString(2103784);
                lcStr += StringTable.GetString(2103881);
                lcStr += StringTable.GetString(2100913);
                lcStr += StringTable.GetString(2103972);
                lcStr += StringTable.GetString(2104083);
                lcStr += StringTable.GetString(969455);
                lcStr += StringTable.GetString(969520);
                lcStr += StringTable.GetString(2104202);
                lcStr += StringTable.GetString(479884);
                lcStr += StringTable.GetString(2104295);
                lcStr += StringTable.GetString(583746);
                lcStr += StringTable.GetString(583849);
                lcStr += StringTable.GetString(480428);
                lcStr += StringTable.GetString(2104382);
                lcStr += StringTable.GetString(2104483);
                lcStr += StringTable.GetString(2101384);
                lcStr += StringTable.GetString(2104568);
                // This section closes with the FO settlement filter (possibly a default), the
                // client code and lcCustfilter, the customer variant of the client filter.
                lcStr = lcStr + _db4416cf5ac321859cf77db81e9865adfccfafaf086eaab18e6f7250e9f798f3cf3838816ddd18dc + loLdcommon.gcFirmnumber + _139459cae5c5e0ac6d5fabc4ca65b16315a9929adeaf26f1cfcb000f0bb43193 + tcFosettlementfilter;
                lcStr = lcStr + _dfa940d7cee06b1f854fb66d22202bb546b1eb1ecf19cd25fdea67db2e1d4dea + lcClientcode + _139459cae5c5e0ac6d5fabc4ca65b16315a9929adeaf26f1cfcb000f0bb43193 + lcCustfilter;
                // Closing fragments appended after all four sections to finish the statement.
                lcStr += StringTable.GetString(480904);
                lcStr += StringTable.GetString(481074);
                lcStr += StringTable.GetString(481151);
                lcStr += StringTable.GetString(2104700);
                lcStr += StringTable.GetString(2104735);
                lcStr += StringTable.GetString(2104770);
                lcStr += StringTable.GetString(2104801);
                lcStr += StringTable.GetString(2104838);
                lcStr += StringTable.GetString(2104879);

                // The adapter is stored on loLdcommon rather than in a local, so the finally block
                // can dispose it. Fill leaves an already open connection open.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcStr, loLdcommon.gcConn);
                // If the query matches no rows, the result is an empty table, not null. A null
                // return from this method therefore always means one of the failure paths ran.
                loLdcommon.moDataadapter.Fill(loDt);

                return loDt;
            }
            catch (Exception loEx)
            {
                string lcErrlineNo = string.Empty;
                // Tries to pull location text out of the stack trace for the error message. If the
                // pattern does not match, or matches only at index 0, lcErrlineNo stays empty.
                if (System.Text.RegularExpressions.Regex.IsMatch(loEx.StackTrace, _8a5c046bfddcce22f10c16baa3ea88470081f33ec9e32b7da89f2eb325da78f4))
                {
                    int myMatchIndex = System.Text.RegularExpressions.Regex.Match(loEx.StackTrace, _8a5c046bfddcce22f10c16baa3ea88470081f33ec9e32b7da89f2eb325da78f4).Index;
                    if (myMatchIndex > 0)
                    {
                        // The text taken starts 6 characters past the start of the marker. For
                        // example, a marker at index 40 gives a substring from index 46 to the
                        // end. If the marker is absent, IndexOf returns -1 and the substring
                        // starts at index 5.
                        lcErrlineNo = Convert.ToString(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf(_49aa96e084df23d50c86b3f57fba30e3c449f4fda3a9b6adb1f83e1b131467c3, 0) + 6));
                    }

                }
                // Combines the exception message, the current method's name and any extracted
                // location text into the message the caller reads.
                loLdcommon.gcErrormessage = _8abd357bb7ce59f8f04ac87e1785637b7ece1bd8d03d7dd52df34c10b5a76ef3 + loEx.Message + System.Environment.NewLine + _05d243311a44de587a27842edb27d7c63def70f8ba858ecc8c5c327941a057af + MethodBase.GetCurrentMethod().Name + _748b0085b3e6e9f7c7a95b7262adb5f5395d70dbec2ecdac49704f0833e38d4d + lcErrlineNo;
                // Logs the stack trace, the composed message, the firm number and lcStr. lcStr may
                // be only partly built if the exception came before the query was finished.
                loLdcommon.WriteToErrorLog(_8456ef3aa29d37d437ead8416f0838ce128fb919ec0be1f347ba99a8bc1f790b, loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, _a594c4a16992bcaf214973b88ef05ece623b747b8d2e598d3ee818caf3134d29, lcStr);
                // Closes the connection before returning. The finally block then disposes it
                // anyway.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;

            }
            finally
            {
                // The finally block runs on every return, including the early validation exits. On
                // those exits the adapter was never created, hence the null-conditional Dispose.
                loLdcommon.moDataadapter?.Dispose(); loLdcommon.moDataadapter = null;
                // The connection is disposed and nulled unconditionally, so a caller that reuses
                // loLdcommon must assign and open a new gcConn before calling again.
                loLdcommon.gcConn.Dispose(); loLdcommon.gcConn = null;

            }
        }
    }
    #endregion exchangecontract
}
