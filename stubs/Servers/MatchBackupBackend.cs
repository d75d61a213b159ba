// Stands for Classic's match-backup backend (the server that keeps every match Classic's server
// plays): it stores in the journal the matches and match events it is sent, and answers from them
// (a match with its rounds, hands and context, a match list, matchmaking, the delayed matches to
// clean or to remind, the players' Elo computed from the ended ranked matches).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Stubs.Servers;

public partial class FederationServer
{
	public const string BACKUP_PATH = "api/classique/sauvegarde.matchs.php";

	// Match states, in the order of Classic's MatchState
	private const int IN_PROGRESS = 0, ADJOURNED = 1, ENDED = 2, CANCELED = 3, WAIT_FOR_OPPONENT = 4,
		WAIT_FOR_CANCEL = 5, WAIT_FOR_OPPONENT_ACCEPT = 6;

	private const int START_ELO = 1500, ELO_K = 32;

	// The backend's delays for delayed games, in hours without a move or an answer
	private static readonly Dictionary<string, (int[] States, double Hours, bool Cancel)> Cleanings = new()
	{
		["annuler_matchs_differes_sans_adversaire"] = (new[] { WAIT_FOR_OPPONENT }, 48, true),
		["annuler_matchs_differes_sans_reponse"] = (new[] { WAIT_FOR_OPPONENT_ACCEPT }, 48, true),
		["annuler_matchs_inactifs"] = (new[] { IN_PROGRESS, WAIT_FOR_CANCEL }, 14 * 24, true),
		["lister_matchs_differes_a_relancer"] = (new[] { IN_PROGRESS }, 24, false),
		["lister_matchs_differes_peut_forcer_abandon"] = (new[] { IN_PROGRESS }, 72, false),
	};


	private static int Int(JsonNode? node) => node == null ? 0 : node.GetValueKind() == JsonValueKind.String
		? int.Parse((string)node!, CultureInfo.InvariantCulture) : (int)node;

	/// <summary>The stored matches, rebuilt from the journal in the order their events came.</summary>
	private SortedDictionary<int, JsonObject> Matches()
	{
		var matches = new SortedDictionary<int, JsonObject>();
		foreach (var entry in journal.Where(e => ((string?)e["action"])?.StartsWith("match:") == true))
		{
			var action = ((string)entry["action"]!).Substring(6);
			var id = Int(entry["id_match"]);
			if (action == "creer_match")
			{
				var gameSettings = JsonNode.Parse((string)entry["reglages_jeu"]!)!;
				var matchSettings = JsonNode.Parse((string)entry["reglages_match"]!)!;
				var isDelayed = matchSettings["differe"] != null && (bool)matchSettings["differe"]!;
				// A matchmaking match waits for an opponent: its second player is a placeholder
				var isMatchmaking = matchSettings["matchmaking"] != null && (bool)matchSettings["matchmaking"]!;
				var second = isMatchmaking ? "" : (string?)entry["joueur2"] ?? "";
				matches[id] = new JsonObject
				{
					["id_match"] = id,
					["etat"] = !isDelayed ? IN_PROGRESS : second == "" ? WAIT_FOR_OPPONENT : WAIT_FOR_OPPONENT_ACCEPT,
					["differe"] = isDelayed,
					["classe"] = (string?)entry["classe"] == "1",
					["tournoi"] = Int(entry["tournoi"]),
					["joueur1"] = (string?)entry["joueur1"],
					["joueur2"] = second,
					["debut"] = (string?)entry["heure"],
					["derniere_action"] = (string?)entry["heure"],
					["reglages_match"] = (string?)entry["reglages_match"],
					["reglages_jeu"] = (string?)entry["reglages_jeu"],
					["joueurs"] = new JsonArray(JsonNode.Parse((string)entry["joueurs"]!)!.AsArray().Select(p => (JsonNode)Known(p!.DeepClone().AsObject())).ToArray()),
					["contexte"] = new JsonObject
					{
						["index_joueur"] = 0, ["minute_additionnelle"] = false, ["numero_coup"] = 1,
						["sac"] = gameSettings["sac"]?.DeepClone(), ["sac_initial"] = gameSettings["sac_initial"]?.DeepClone(),
						["temps"] = 0, ["index_joueur_annulation"] = -1
					},
					["coups"] = new JsonObject()
				};
				continue;
			}
			if (!matches.TryGetValue(id, out var match))
				continue;
			Apply(match, action, entry);
			match["derniere_action"] = (string?)entry["heure"];
		}
		foreach (var match in matches.Values)
		{
			var scores = new JsonArray();
			for (var i = 0; i < match["joueurs"]!.AsArray().Count; i++)
				scores.Add(match["coups"]!.AsObject().Where(c => Int(c.Value!["index_joueur"]) == i && Int(c.Value!["conteste"]) != 2).Sum(c => Int(c.Value!["score"])));
			match["cumuls"] = scores;
		}
		return matches;
	}

	/// <summary>
	/// A player of a match as the backend keeps it: as sent, with the name the backend knows the
	/// player by (its licensed players and accounts, the id itself otherwise) and the player's state.
	/// </summary>
	private JsonObject Known(JsonObject player)
	{
		var id = (string?)(player["licence"] ?? player["login"] ?? player["bot"]) ?? "";
		var name = Lines("players.txt").Concat(Lines("accounts.txt")).FirstOrDefault(l => l.Length > 3 && l[0] == id);
		player["prenom"] = name?[2] ?? id;
		player["nom"] = name?[3] ?? "";
		player["etat"] = 0;
		player["abandon_coup"] = 0;
		return player;
	}

	/// <summary>One event of a match, as the match-backup client sends it.</summary>
	private void Apply(JsonObject match, string action, JsonObject entry)
	{
		var context = match["contexte"]!.AsObject();
		var players = match["joueurs"]!.AsArray();
		JsonNode Player() => players[Int(entry["index_joueur"])]!;
		string Text(string key) => (string?)entry[key] ?? "";
		switch (action)
		{
			case "enreg_coup":
				match["coups"]![Text("numero_coup")] = new JsonObject
				{
					["index_joueur"] = Int(entry["index_joueur"]), ["debut"] = (string?)entry["debut"],
					["chevalet"] = (string?)Player()["chevalet"], ["echange"] = Text("echange"), ["conteste"] = 1,
					["mot"] = Text("mot"), ["ref"] = Text("ref"), ["score"] = Int(entry["score"]),
					["scrabble"] = Text("scrabble") == "1", ["temps"] = Int(entry["temps"]),
					["appuis"] = new JsonArray(Text("appuis").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(i => (JsonNode)int.Parse(i)).ToArray()),
					["invalide"] = new JsonArray(Text("invalide").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(w => (JsonNode)w).ToArray()),
					["minute_additionnelle"] = (bool)context["minute_additionnelle"]!, ["temps_expire"] = Text("temps_expire") == "1"
				};
				Player()["chevalet"] = Text("reliquat");
				break;
			case "pioche":
				Player()["chevalet"] = (string?)Player()["chevalet"] + Text("tirage");
				context["index_joueur"] = Int(entry["index_joueur_suivant"]);
				context["numero_coup"] = Int(context["numero_coup"]) + 1;
				context["sac"] = Text("sac");
				context["minute_additionnelle"] = false;
				context["temps"] = 0;
				break;
			case "annuler_coup_precedent":
				// numero_coup is the round in play when the undo was asked: the round before it is undone
				var round = (int.Parse(Text("numero_coup")) - 1).ToString();
				if (match["coups"]![round] is JsonObject cancelled)
					context["index_joueur"] = Int(cancelled["index_joueur"]);
				match["coups"]!.AsObject().Remove(round);
				context["numero_coup"] = int.Parse(round);
				context["sac"] = Text("sac");
				var hands = JsonNode.Parse(Text("chevalets"))!.AsArray();
				for (var i = 0; i < hands.Count && i < players.Count; i++)
					players[i]!["chevalet"] = (string?)hands[i];
				break;
			case "contestation":
				// index_joueur is the contester; a rightly contested word (its hand sent back) goes
				// back to the hand of the player who played it, and scores nothing
				if (Text("sac") != "") context["sac"] = Text("sac");
				if (match["coups"]![(Int(context["numero_coup"]) - 1).ToString()] is JsonObject contested)
				{
					contested["conteste"] = Text("chevalet") != "" ? 2 : 3;
					if (Text("chevalet") != "") players[Int(contested["index_joueur"])]!["chevalet"] = Text("chevalet");
				}
				break;
			case "minute_additionnelle": context["minute_additionnelle"] = true; break;
			case "ajourner": match["etat"] = ADJOURNED; match["ajournement"] = (string?)entry["heure"]; break;
			case "continuer": match["etat"] = IN_PROGRESS; match["ajournement"] = null; break;
			case "deconnexion":
				Player()["etat"] = 1;
				if (Text("temps") != "") context["temps"] = Int(entry["temps"]);
				break;
			case "reconnexion": Player()["etat"] = 0; break;
			case "abandon":
				Player()["abandon_coup"] = Int(context["numero_coup"]);
				Player()["etat"] = 3;
				if (Text("sac") != "") context["sac"] = Text("sac");
				match["etat"] = ENDED;
				match["fin"] = (string?)entry["heure"];
				break;
			case "fin_match":
				match["etat"] = Text("annule") == "1" ? CANCELED : ENDED;
				match["fin"] = (string?)entry["heure"];
				foreach (var player in players) player!["etat"] = 2;
				break;
			case "demander_annulation":
				match["etat"] = WAIT_FOR_CANCEL;
				context["index_joueur_annulation"] = Int(entry["index_joueur"]);
				break;
			case "refuser_annulation":
				match["etat"] = IN_PROGRESS;
				context["index_joueur_annulation"] = -1;
				break;
			case "accepter_differe": match["etat"] = IN_PROGRESS; break;
			case "refuser_differe":
			case "nettoyage": match["etat"] = CANCELED; match["fin"] = (string?)entry["heure"]; break;
			case "rejoindre_matchmaking":
				match["joueur2"] = Text("joueur");
				players[1] = Known(new JsonObject { [Text("joueur").All(char.IsDigit) ? "licence" : "login"] = Text("joueur"), ["couleur"] = players[1]!["couleur"]?.DeepClone(), ["chevalet"] = players[1]!["chevalet"]?.DeepClone() });
				match["etat"] = IN_PROGRESS;
				break;
		}
	}

	/// <summary>Elo of every player, replayed over the ended ranked matches up to a match.</summary>
	private static Dictionary<string, int> Ranks(SortedDictionary<int, JsonObject> matches, int untilMatch = int.MaxValue)
	{
		var elo = new Dictionary<string, int>();
		foreach (var (id, match) in matches)
		{
			string first = (string?)match["joueur1"], second = (string?)match["joueur2"];
			if (id > untilMatch || Int(match["etat"]) != ENDED || !(bool)match["classe"]! || string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
				continue;
			var players = match["joueurs"]!.AsArray();
			var scores = match["cumuls"]!.AsArray();
			// A forfeit loses; otherwise the higher total wins
			var forfeit = players.Select((p, i) => Int(p!["abandon_coup"]) > 0 ? i : -1).FirstOrDefault(i => i >= 0, -1);
			double result = forfeit == 0 ? 0 : forfeit == 1 ? 1 : Math.Sign(Int(scores[0]) - Int(scores[1])) / 2.0 + 0.5;
			int eloA = elo.GetValueOrDefault(first, START_ELO), eloB = elo.GetValueOrDefault(second, START_ELO);
			var change = (int)Math.Round(ELO_K * (result - 1 / (1 + Math.Pow(10, (eloB - eloA) / 400.0))));
			elo[first] = eloA + change;
			elo[second] = eloB - change;
		}
		return elo;
	}

	private static JsonObject EloOf(Dictionary<string, int> ranks, params string?[] players)
	{
		var json = new JsonObject();
		foreach (var player in players.Where(p => !string.IsNullOrEmpty(p)))
			json[player!] = ranks.GetValueOrDefault(player!, START_ELO);
		return json;
	}

	private static bool SameGameSettings(JsonNode a, JsonNode b) =>
		new[] { "joker", "nb_jouees", "nb_tirees", "ods" }.All(k => a[k]?.ToJsonString() == b[k]?.ToJsonString());

	private Answer Backup(Dictionary<string, string> fields)
	{
		var action = Field(fields, "action");
		var matches = Matches();
		var newId = matches.Count == 0 ? 1 : matches.Keys.Max() + 1;
		switch (action)
		{
			case "creer_match":
				try
				{
					_ = JsonNode.Parse(Field(fields, "reglages_match"))!.AsObject();
					_ = JsonNode.Parse(Field(fields, "reglages_jeu"))!.AsObject();
					_ = JsonNode.Parse(Field(fields, "joueurs"))!.AsArray();
				}
				catch (Exception)
				{
					return Refuse("Les réglages ou les joueurs du match ne sont pas valides.");
				}
				fields["id_match"] = newId.ToString();
				Record("match:creer_match", fields);
				return Ok(new JsonObject { ["id_match"] = newId, ["elo"] = EloOf(Ranks(matches), Field(fields, "joueur1"), Field(fields, "joueur2")) });
			case "matchmaking":
			{
				// A match waiting for an opponent, of another player, with the asked settings is
				// joined; without asked settings, the settings of the waiting matches are listed.
				var player = Field(fields, "joueur");
				var waiting = matches.Values.Where(m => Int(m["etat"]) == WAIT_FOR_OPPONENT && (string?)m["joueur1"] != player).ToList();
				if (Field(fields, "reglages_jeu") == "")
				{
					var available = new JsonArray();
					foreach (var settings in waiting.Select(m => JsonNode.Parse((string)m["reglages_jeu"]!)!))
						if (!available.Any(a => SameGameSettings(a!, settings)))
							available.Add(settings);
					return Ok(new JsonObject { ["reglages_disponibles"] = available });
				}
				var asked = JsonNode.Parse(Field(fields, "reglages_jeu"))!;
				var found = waiting.FirstOrDefault(m => SameGameSettings(JsonNode.Parse((string)m["reglages_jeu"]!)!, asked));
				if (found == null)
					return Ok(new JsonObject { ["reglages_disponibles"] = new JsonArray() });
				Record("match:rejoindre_matchmaking", new Dictionary<string, string> { ["id_match"] = ((int)found["id_match"]!).ToString(), ["joueur"] = player });
				return Ok(new JsonObject { ["match"] = Matches()[(int)found["id_match"]!].DeepClone() });
			}
			case "match":
				return int.TryParse(Field(fields, "id_match"), out var matchId) && matches.TryGetValue(matchId, out var match)
					? Ok(new JsonObject { ["match"] = match.DeepClone() })
					: Refuse("Ce match n'existe pas.");
			case "liste_matchs":
			{
				var player = Field(fields, "joueur");
				var states = Field(fields, "etats").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
				var tournament = int.TryParse(Field(fields, "tournoi"), out var t) ? t : 0;
				var list = new JsonArray();
				foreach (var m in matches.Values.Where(m => ((string?)m["joueur1"] == player || (string?)m["joueur2"] == player)
					         && (states.Count == 0 || states.Contains(Int(m["etat"])))
					         && (bool)m["differe"]! == (Field(fields, "differe") == "1")
					         && (tournament == 0 || Int(m["tournoi"]) == tournament)))
					list.Add(m.DeepClone());
				return Ok(new JsonObject { ["matchs"] = list });
			}
			case "classement":
			{
				var ranks = new JsonObject();
				foreach (var (player, elo) in Ranks(matches))
					ranks[player] = elo;
				return Ok(new JsonObject { ["classement"] = ranks });
			}
			case "nettoyer_differes":
			{
				if (!Cleanings.TryGetValue(Field(fields, "type"), out var cleaning))
					return Refuse("Type de nettoyage inconnu.");
				var list = new JsonArray();
				foreach (var m in matches.Values.Where(m => (bool)m["differe"]! && cleaning.States.Contains(Int(m["etat"]))
					         && DateTime.Now - DateTime.ParseExact((string)m["derniere_action"]!, "s", CultureInfo.InvariantCulture) >= TimeSpan.FromHours(cleaning.Hours)))
				{
					var toPlay = Int(m["contexte"]!["index_joueur"]) == 1 ? (string?)m["joueur2"] : (string?)m["joueur1"];
					list.Add(new JsonObject
					{
						["id_match"] = (int)m["id_match"]!,
						["joueurs"] = new JsonArray(new[] { (string?)m["joueur1"], (string?)m["joueur2"] }.Where(p => !string.IsNullOrEmpty(p)).Select(p => (JsonNode)p!).ToArray()),
						["joueur_a_jouer"] = toPlay,
						["adversaire"] = toPlay == (string?)m["joueur1"] ? (string?)m["joueur2"] : (string?)m["joueur1"]
					});
					if (cleaning.Cancel)
						Record("match:nettoyage", new Dictionary<string, string> { ["id_match"] = ((int)m["id_match"]!).ToString() });
				}
				return Ok(new JsonObject { ["matchs"] = list });
			}
			default:
			{
				if (!int.TryParse(Field(fields, "id_match"), out var id) || !matches.ContainsKey(id))
					return Refuse("Ce match n'existe pas.");
				Record("match:" + action, fields);
				if (action is not ("fin_match" or "accepter_differe"))
					return Ok();
				var after = Matches();
				var ranks = Ranks(after);
				var before = Ranks(after, id - 1);
				var players = new[] { (string?)after[id]["joueur1"], (string?)after[id]["joueur2"] };
				var evolution = new JsonObject();
				foreach (var player in players.Where(p => !string.IsNullOrEmpty(p)))
					evolution[player!] = ranks.GetValueOrDefault(player!, START_ELO) - before.GetValueOrDefault(player!, START_ELO);
				return Ok(new JsonObject { ["elo"] = EloOf(ranks, players), ["evolution_elo"] = evolution });
			}
		}
	}
}
