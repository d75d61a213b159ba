/*
 * Fills one spectator history row for a battle round after the base update. When BestPlayerIds has
 * an entry, the row shows that player's name, points gained and color, along with the word, its
 * position, its score and the time it was found. When BestPlayerIds is empty, the row shows a
 * not-found line with empty word and info labels.
 */
using TalreLia.battle;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.spectate;

public class BattleSpecHistoryLayout(bool noRoundPlayed = false) : BaseSpecHistoryLayout<BattleRoundResult>(noRoundPlayed)
{
    protected override void Update(int roundNum, BattleRoundResult roundResult, Dictionary<string, float> roundPoints)
    {
        base.Update(roundNum, roundResult, roundPoints);

        string playerAndPointsContent;
        Color playerAndPointsTextColor;
        FormattedString wordLabelContent;
        FormattedString infoLabelContent;
        if (roundResult.BestPlayerIds.Any())
        {
            // In a BattleRoundResult, there is always only one best player
            string playerId = roundResult.BestPlayerIds[0];

            // roundPoints must contain the winner's id, because the indexer throws otherwise.
            playerAndPointsContent = BasePage.Client.GetOnlinePlayerFromId(playerId).TruncatedName;
            playerAndPointsContent += " //+" + roundPoints[playerId] + "//";
            playerAndPointsTextColor = BasePage.Client.GetPlayerColor(playerId);

            bool isTopFound = roundResult.HasTopBeenFound;
            wordLabelContent = TextTool.GetJokerColoredWord(roundResult.Word, true, ItemFontSize, isTopFound);
            // When the top has been found, the position-and-score part is wrapped in // delimiters
            // before MakeBold, as the points in the player line are; the find time stays outside
            // them.
            infoLabelContent = TextTool.MakeBold((isTopFound ? "//" : "") + " (" + roundResult.Word.PositionString + ", " + roundResult.Word.Points + (isTopFound ? "//" : "") + ") en " + TimeTool.FormatMsToSecondsAndDs(roundResult.TimeMs), ItemFontSize);
        }
        else
        {
            // Empty labels replace whatever this row showed for a previous update.
            playerAndPointsContent = "Non trouvé";
            playerAndPointsTextColor = Colors.defaultTextColor;
            wordLabelContent = "";
            infoLabelContent = "";
        }

        PlayerAndPointsLabel.FormattedText = TextTool.MakeBold(playerAndPointsContent, ItemFontSize);
        PlayerAndPointsLabel.TextColor = playerAndPointsTextColor;
        WordLabel.FormattedText = wordLabelContent;
        InfoLabel.FormattedText = infoLabelContent;
    }
}
