/*
 * Declares the named texts of exchangecontract as private static read-only properties. Each one
 * passes its own identifier, by way of nameof, to Loader.StringTable.Hidden, which throws
 * HiddenTextException with that identifier in its message. Because these are expression-bodied
 * properties rather than fields, nothing is computed when the class loads; the exception is thrown
 * only when a member of exchangecontract reads one of them, and again on every later read.
 */
namespace contract
{
    /// <summary>
    /// The hidden texts that ContractAnnexure names. Their text is not part of this build: reading one ends the job
    /// with an error that names it.
    /// </summary>
    public partial class exchangecontract
    {
        /// <summary>
        /// Each line here follows the same pattern. To add a text, declare a property named the
        /// same way and pass nameof of that property; passing some other name would make the
        /// exception name the wrong text.
        /// </summary>
        private static string _05d243311a44de587a27842edb27d7c63def70f8ba858ecc8c5c327941a057af => Loader.StringTable.Hidden(nameof(_05d243311a44de587a27842edb27d7c63def70f8ba858ecc8c5c327941a057af));
        private static string _0c22b8c252c1c10e9586ac67276542f07d5917a67b5ee62430454ce72cd28d76 => Loader.StringTable.Hidden(nameof(_0c22b8c252c1c10e9586ac67276542f07d5917a67b5ee62430454ce72cd28d76));
        private static string _1048512ec033da3e23a7c7bcb118d8367bb8be9a8c3ba5e4167618e7e368728d => Loader.StringTable.Hidden(nameof(_1048512ec033da3e23a7c7bcb118d8367bb8be9a8c3ba5e4167618e7e368728d));
        private static string _139459cae5c5e0ac6d5fabc4ca65b16315a9929adeaf26f1cfcb000f0bb43193 => Loader.StringTable.Hidden(nameof(_139459cae5c5e0ac6d5fabc4ca65b16315a9929adeaf26f1cfcb000f0bb43193));
        private static string _14da5aef55ff5ef220b8bbf21fcf603ab4dc97736e88b576a9193595c70483b1 => Loader.StringTable.Hidden(nameof(_14da5aef55ff5ef220b8bbf21fcf603ab4dc97736e88b576a9193595c70483b1));
        private static string _171cacb2f050f466d21491ac26bd6ec860b1bd1dac036f455ac49a56cf34b357381777a361d547dc => Loader.StringTable.Hidden(nameof(_171cacb2f050f466d21491ac26bd6ec860b1bd1dac036f455ac49a56cf34b357381777a361d547dc));
        private static string _27a7d41f3faf878cf787d0378a8fb809c508185060d05b171c325a84fa822474a2e522ab60501ad0 => Loader.StringTable.Hidden(nameof(_27a7d41f3faf878cf787d0378a8fb809c508185060d05b171c325a84fa822474a2e522ab60501ad0));
        private static string _2b7f139f8298a96564a59147cdc74b047db60dc68692e841da68c3cf6210645b => Loader.StringTable.Hidden(nameof(_2b7f139f8298a96564a59147cdc74b047db60dc68692e841da68c3cf6210645b));
        private static string _3144602820884b900815388ee644261c4c41e573c9d89c74cff69191189907de => Loader.StringTable.Hidden(nameof(_3144602820884b900815388ee644261c4c41e573c9d89c74cff69191189907de));
        private static string _3bf801c15ef478a493344f18d6b4e38fde25e4585bb23f52f31f3d9f8b38c671ccb2594275d6c8e5 => Loader.StringTable.Hidden(nameof(_3bf801c15ef478a493344f18d6b4e38fde25e4585bb23f52f31f3d9f8b38c671ccb2594275d6c8e5));
        private static string _41aa85bec5a20f5469b5dc31b28db4ce21cdb09b22a6f52b4b143823299008365aacb0559594b4e7 => Loader.StringTable.Hidden(nameof(_41aa85bec5a20f5469b5dc31b28db4ce21cdb09b22a6f52b4b143823299008365aacb0559594b4e7));
        private static string _49aa96e084df23d50c86b3f57fba30e3c449f4fda3a9b6adb1f83e1b131467c3 => Loader.StringTable.Hidden(nameof(_49aa96e084df23d50c86b3f57fba30e3c449f4fda3a9b6adb1f83e1b131467c3));
        private static string _4ca20bdb2fd266daadd8db1163b6fee31c05c79fb0cb365c7726552c333b8b43 => Loader.StringTable.Hidden(nameof(_4ca20bdb2fd266daadd8db1163b6fee31c05c79fb0cb365c7726552c333b8b43));
        private static string _4e8621b8c697a8ac1e032082d6fa6829ad8d50738e87f35f525199f382a09793 => Loader.StringTable.Hidden(nameof(_4e8621b8c697a8ac1e032082d6fa6829ad8d50738e87f35f525199f382a09793));
        private static string _59606e562a91f28d5669de6363ca5ab4e8ec9661523085f80bd2491ab1cbb888 => Loader.StringTable.Hidden(nameof(_59606e562a91f28d5669de6363ca5ab4e8ec9661523085f80bd2491ab1cbb888));
        private static string _6449f9f84c4dde3e987e40f166ef11583ae726649101ddea2c7e552fdc825bc7 => Loader.StringTable.Hidden(nameof(_6449f9f84c4dde3e987e40f166ef11583ae726649101ddea2c7e552fdc825bc7));
        private static string _653f2f1618c1bb30c2f47e75583e2403ab00607f261f2604bc43b6d3de82d481109bf8b7499c9569 => Loader.StringTable.Hidden(nameof(_653f2f1618c1bb30c2f47e75583e2403ab00607f261f2604bc43b6d3de82d481109bf8b7499c9569));
        private static string _6a2a07c66c526032e5aef5a92394ceec22e0a110d6a78c7b8b9e230d67102d7affe3b05e881cf01f => Loader.StringTable.Hidden(nameof(_6a2a07c66c526032e5aef5a92394ceec22e0a110d6a78c7b8b9e230d67102d7affe3b05e881cf01f));
        private static string _6e96f0635b0c7b6d6d82350b55016705b8ee5af9f7ab019dbdfec0ab38d95ed6044a448b9cd57ae9 => Loader.StringTable.Hidden(nameof(_6e96f0635b0c7b6d6d82350b55016705b8ee5af9f7ab019dbdfec0ab38d95ed6044a448b9cd57ae9));
        private static string _748b0085b3e6e9f7c7a95b7262adb5f5395d70dbec2ecdac49704f0833e38d4d => Loader.StringTable.Hidden(nameof(_748b0085b3e6e9f7c7a95b7262adb5f5395d70dbec2ecdac49704f0833e38d4d));
        private static string _7c47c471f8bb926c17f38e144831f199782fa67bdcd4c64674ab9e1ddcd6bca692697fd1a8edb87f => Loader.StringTable.Hidden(nameof(_7c47c471f8bb926c17f38e144831f199782fa67bdcd4c64674ab9e1ddcd6bca692697fd1a8edb87f));
        private static string _7fa2d49d1ec5ec88467b51056021ce7e4938493c822bc11ecb45c13757af67a819c41e3d502f9468 => Loader.StringTable.Hidden(nameof(_7fa2d49d1ec5ec88467b51056021ce7e4938493c822bc11ecb45c13757af67a819c41e3d502f9468));
        private static string _825ed3f30c4c4bcb67b7bdeb6f056cbfe811010f5f3bf857de57126bcd8e1edd => Loader.StringTable.Hidden(nameof(_825ed3f30c4c4bcb67b7bdeb6f056cbfe811010f5f3bf857de57126bcd8e1edd));
        private static string _8456ef3aa29d37d437ead8416f0838ce128fb919ec0be1f347ba99a8bc1f790b => Loader.StringTable.Hidden(nameof(_8456ef3aa29d37d437ead8416f0838ce128fb919ec0be1f347ba99a8bc1f790b));
        /// <summary>
        /// Long identifiers go into the exception message unchanged, so the message always names
        /// the exact property that was read.
        /// </summary>
        private static string _873b7e81e1e183775a985760e60b4261f77954c29094712ee692e123a002cfbbfe2ffd1bdf403142ce67d283ca518ba02a5a6c9bab7d40fb372daae27a9b0db0 => Loader.StringTable.Hidden(nameof(_873b7e81e1e183775a985760e60b4261f77954c29094712ee692e123a002cfbbfe2ffd1bdf403142ce67d283ca518ba02a5a6c9bab7d40fb372daae27a9b0db0));
        private static string _8a5c046bfddcce22f10c16baa3ea88470081f33ec9e32b7da89f2eb325da78f4 => Loader.StringTable.Hidden(nameof(_8a5c046bfddcce22f10c16baa3ea88470081f33ec9e32b7da89f2eb325da78f4));
        private static string _8abd357bb7ce59f8f04ac87e1785637b7ece1bd8d03d7dd52df34c10b5a76ef3 => Loader.StringTable.Hidden(nameof(_8abd357bb7ce59f8f04ac87e1785637b7ece1bd8d03d7dd52df34c10b5a76ef3));
        private static string _8b31e49f22180703ab357b91a3bf2fa63b0812d497721b48e59aff51c7eb6cbd => Loader.StringTable.Hidden(nameof(_8b31e49f22180703ab357b91a3bf2fa63b0812d497721b48e59aff51c7eb6cbd));
        private static string _98472e2cbeb1c47b74da9da54439acaea82635123db66cf1f175b5838049cb49374ba27857c6fc6b => Loader.StringTable.Hidden(nameof(_98472e2cbeb1c47b74da9da54439acaea82635123db66cf1f175b5838049cb49374ba27857c6fc6b));
        private static string _a5245fc7b99cb10d77cae656d977b05ffd0524db899b13ce5d2555a42cad97bc => Loader.StringTable.Hidden(nameof(_a5245fc7b99cb10d77cae656d977b05ffd0524db899b13ce5d2555a42cad97bc));
        private static string _a594c4a16992bcaf214973b88ef05ece623b747b8d2e598d3ee818caf3134d29 => Loader.StringTable.Hidden(nameof(_a594c4a16992bcaf214973b88ef05ece623b747b8d2e598d3ee818caf3134d29));
        private static string _a5d757c864c9e8b46db83d695b9afd951fb4feecc628ec3ed902b85ec198fc92d7c68c1238f72e0ec0471d6ae6bfb085b4e430c88e37dd59eb427d41536baef0 => Loader.StringTable.Hidden(nameof(_a5d757c864c9e8b46db83d695b9afd951fb4feecc628ec3ed902b85ec198fc92d7c68c1238f72e0ec0471d6ae6bfb085b4e430c88e37dd59eb427d41536baef0));
        private static string _c3f43b019aeb93bf537f43e1fed21bcdbc8a6f0c16b3577b81c5598f16b0cc38 => Loader.StringTable.Hidden(nameof(_c3f43b019aeb93bf537f43e1fed21bcdbc8a6f0c16b3577b81c5598f16b0cc38));
        private static string _caee0f50e03ace6665c568fc738f011243f9856f455225ec68853abbd7325df3 => Loader.StringTable.Hidden(nameof(_caee0f50e03ace6665c568fc738f011243f9856f455225ec68853abbd7325df3));
        private static string _da636fbcf6a939b3d542f37cc4fd7b24c347529419aef51f0358c06a276ddead31f6c38466f9f920 => Loader.StringTable.Hidden(nameof(_da636fbcf6a939b3d542f37cc4fd7b24c347529419aef51f0358c06a276ddead31f6c38466f9f920));
        private static string _db4416cf5ac321859cf77db81e9865adfccfafaf086eaab18e6f7250e9f798f3cf3838816ddd18dc => Loader.StringTable.Hidden(nameof(_db4416cf5ac321859cf77db81e9865adfccfafaf086eaab18e6f7250e9f798f3cf3838816ddd18dc));
        private static string _dfa940d7cee06b1f854fb66d22202bb546b1eb1ecf19cd25fdea67db2e1d4dea => Loader.StringTable.Hidden(nameof(_dfa940d7cee06b1f854fb66d22202bb546b1eb1ecf19cd25fdea67db2e1d4dea));
        private static string _ec5389aa2555956072f29520de56a21e02bb39aaa6e66c4d06b1ddc34fc8bb5536d6a87a1cc3fdd6 => Loader.StringTable.Hidden(nameof(_ec5389aa2555956072f29520de56a21e02bb39aaa6e66c4d06b1ddc34fc8bb5536d6a87a1cc3fdd6));
        private static string _f2a412d32ed22d4e7d633fd3ec87248ab09646d6d32b25a24f8976512f58ece9 => Loader.StringTable.Hidden(nameof(_f2a412d32ed22d4e7d633fd3ec87248ab09646d6d32b25a24f8976512f58ece9));
        private static string _fe1c2a28bf4419ae7355a0feb3a788bd04edb7b852c453eb2bbb3bf847a2ecd2 => Loader.StringTable.Hidden(nameof(_fe1c2a28bf4419ae7355a0feb3a788bd04edb7b852c453eb2bbb3bf847a2ecd2));
    }
}
