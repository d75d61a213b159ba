using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Servers;
using TalreLia.connection.clientserver.serverbackup;
using Xunit;
using Xunit.Abstractions;

namespace TalreLia.Tests
{
    public class ZzServersBackendCheck
    {
        private readonly ITestOutputHelper output;
        public ZzServersBackendCheck(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void ServersBackendCheck()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            using var server = new FederationServer(dir);
            server.Start();
            var http = new HttpClient();
            JObject Post(Dictionary<string, string> f)
            {
                var s = http.PostAsync(server.BaseUrl + FederationServer.BACKUP_PATH, new FormUrlEncodedContent(f)).Result.Content.ReadAsStringAsync().Result;
                output.WriteLine(f["action"] + " -> " + s);
                return JObject.Parse(s);
            }
            var gs = JsonConvert.SerializeObject(new GameSettingsOutBackupJson(false, 7, 7, 9, new Dictionary<int, int> { { 7, 50 } }, "ABCDEFG", "HIJ"));
            var players = "[{\"couleur\":\"#fff\",\"chevalet\":\"ABCDEFG\",\"id_licencie\":\"a\"},{\"couleur\":\"#000\",\"chevalet\":\"KLMNOPQ\",\"id_licencie\":\"b\"}]";
            var ms = "{\"consultation_ods\":false,\"ELO\":true}";
            var c = Post(new() { ["action"] = "creer_match", ["reglages_match"] = ms, ["reglages_jeu"] = gs, ["joueurs"] = players, ["classe"] = "1", ["joueur1"] = "a", ["joueur2"] = "b" });
            var id = (string)c["id_match"];
            Post(new() { ["action"] = "enreg_coup", ["id_match"] = id, ["debut"] = "2026-12-13 10:00:00", ["index_joueur"] = "0", ["numero_coup"] = "1", ["mot"] = "CAB", ["ref"] = "H8", ["score"] = "12", ["scrabble"] = "0", ["invalide"] = "", ["appuis"] = "", ["echange"] = "", ["temps"] = "3000", ["reliquat"] = "DEFG", ["temps_expire"] = "0" });
            Post(new() { ["action"] = "pioche", ["id_match"] = id, ["index_joueur_suivant"] = "1", ["index_joueur"] = "0", ["tirage"] = "HIJ", ["sac"] = "" });
            Post(new() { ["action"] = "minute_additionnelle", ["id_match"] = id });
            var m = Post(new() { ["action"] = "match", ["id_match"] = id });
            var rounds = m["match"]["coups"].ToObject<Dictionary<int, GameRoundInBackupJson>>();
            var ctx = m["match"]["contexte"].ToObject<GameContextBackupJson>();
            output.WriteLine($"round1 {rounds[1].Word} {rounds[1].Score} {rounds[1].HandLetters} ctx {ctx.PlayerIndex} {ctx.RoundNum} {ctx.HasAdditionalMinuteBeenTriggered} {ctx.LettersPull}");
            var gsIn = JsonConvert.DeserializeObject<GameSettingsInBackupJson>((string)m["match"]["reglages_jeu"]);
            output.WriteLine($"gs {gsIn.PulledLetterNumber} {gsIn.OdsNum}");
            Post(new() { ["action"] = "fin_match", ["id_match"] = id, ["annule"] = "0", ["classe"] = "1", ["joueur1"] = "a", ["joueur2"] = "b" });
            Post(new() { ["action"] = "classement" });
            Post(new() { ["action"] = "liste_matchs", ["joueur"] = "a", ["etats"] = "2", ["tournoi"] = "0", ["differe"] = "0" });
            var dgms = "{\"consultation_ods\":false,\"ELO\":false,\"matchmaking\":true,\"differe\":true}";
            Post(new() { ["action"] = "creer_match", ["reglages_match"] = dgms, ["reglages_jeu"] = gs, ["joueurs"] = "[" + players.Split("},")[0] + "}]", ["classe"] = "0", ["joueur1"] = "a", ["joueur2"] = "" });
            Post(new() { ["action"] = "matchmaking", ["joueur"] = "b", ["type"] = "NORMAL", ["reglages_jeu"] = "" });
            Post(new() { ["action"] = "matchmaking", ["joueur"] = "b", ["type"] = "NORMAL", ["reglages_jeu"] = JsonConvert.SerializeObject(new GameSettingsInBackupJson(false, 7, 7, 9, null)) });
            Post(new() { ["action"] = "nettoyer_differes", ["type"] = "lister_matchs_differes_a_relancer" });
            Post(new() { ["action"] = "abandon", ["id_match"] = "99", ["index_joueur"] = "0", ["sac"] = "" });
            Assert.Fail("dump");
        }
    }
}
