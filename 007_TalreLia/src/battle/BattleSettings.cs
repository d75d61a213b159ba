/*
 * Battle room settings on top of OnlineGameSettings: how many invalid words are allowed, the
 * penalty length in seconds and two point rules, each serialized under a snake_case key. The
 * properties are get-only and set once by the constructor. StoredBattleSettings rebuilds an
 * instance from stored preferences, passing a default value for each key.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalreLia.connection.clientserver;
using TalreLia.tools;

namespace TalreLia.battle
{
	[Serializable]
	public class BattleSettings : OnlineGameSettings
	{

		[JsonProperty("authorized_invalid_words_number")]
		public int AuthorizedInvalidWordsNumber { get; }
		/// <summary>
		/// Seconds, serialized as penalty_sec_amount, a key that differs from the property name.
		/// </summary>
		[JsonProperty("penalty_sec_amount")]
		public int InvalidWordSecPenaltyAmount { get; }
		[JsonProperty("points_amount_rule")]
		public BattlePointsAmountRule BattlePointsAmountRule { get; }
		[JsonProperty("point_attribution_rule")]
		public BattlePointAttributionRule BattlePointAttributionRule { get; }


		public BattleSettings(bool isRoomPublic, bool playInTeam, int authorizedInvalidWordsNumber, int invalidWordSecPenaltyAmount, BattlePointsAmountRule battlePointsAmountRule, BattlePointAttributionRule battlePointAttributionRule): base(isRoomPublic, playInTeam)
		{
			AuthorizedInvalidWordsNumber = authorizedInvalidWordsNumber;
			InvalidWordSecPenaltyAmount = invalidWordSecPenaltyAmount;
			BattlePointsAmountRule = battlePointsAmountRule;
			BattlePointAttributionRule = battlePointAttributionRule;
		}

		/// <summary>
		/// Defaults passed: public room, no teams, 3 invalid words allowed, a 10 s penalty,
		/// _1_POINT and ONLY_IF_TOP_FOUND.
		/// </summary>
		[JsonIgnore]
		public static BattleSettings StoredBattleSettings
		{
			get
			{
				bool isRoomPublic = PreferencesHelper.GetBooleanFromPrefs("stored_is_room_public_key", true);
				bool playInTeam = PreferencesHelper.GetBooleanFromPrefs("stored_play_in_team_key", false);
				int authorizedInvalidWordsNumber = PreferencesHelper.GetIntFromPrefs("stored_battle_settings_authorized_invalid_words_number_key", 3);
				int invalidWordPenaltyAmount = PreferencesHelper.GetIntFromPrefs("stored_battle_settings_invalid_word_sec_penalty_amount_key", 10);
				// Both rules are stored as ints and cast back. A stored int that matches no enum
				// member still casts without error.
				BattlePointsAmountRule battlePointsAmountRule = (BattlePointsAmountRule)PreferencesHelper.GetIntFromPrefs("stored_battle_settings_points_amount_rule_key", (int)BattlePointsAmountRule._1_POINT);
				BattlePointAttributionRule battlePointAttributionRule = (BattlePointAttributionRule)PreferencesHelper.GetIntFromPrefs("stored_battle_settings_point_attribution_rule_key", (int)BattlePointAttributionRule.ONLY_IF_TOP_FOUND);
				return new BattleSettings(isRoomPublic, playInTeam, authorizedInvalidWordsNumber, invalidWordPenaltyAmount, battlePointsAmountRule, battlePointAttributionRule);
			}
		}
	}
}
