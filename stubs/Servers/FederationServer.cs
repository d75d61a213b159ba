// Stands for the federation web site's API (api/ixronix/..., api/mafiche/mdp.verifier.php,
// api/classique/classijeu.client.php) and Classic's match-backup backend, which cannot be had here:
// a small HTTP server on 127.0.0.1 that serves the games and tournaments held in its data folder,
// records what it is sent in a journal there and answers from what it recorded. Licence keys are
// always refused; the password checks accept only the made-up players and accounts it holds.
//
// Data folder: players.txt ("licence;password[;first name;last name]" a line), accounts.txt ("login;password;first name;
// last name;civility;email", the accounts created through it added), games/<id>.db + <id>.json (an online game file, <id> its public id, made by the
// program's generator and its list entry: numero, date yyyy-MM-dd, joker, niveau_voc,
// nb_tirees, nb_jouees, optional id_interne (else the file's), mode_jeu, rythme1, nb_coups_tronque, synchronise, role,
// heure_debut), tournaments/<id>.zip (as the generation page makes it, or a .db) + <id>.json (<id> the public id;
// nom_detaille, heure_ouverture_TL, heure_fermeture_TL (yyyy-MM-dd HH:mm:ss), nb_parties, mot_de_passe (the
// tournament's password, to open the zip), optional id_interne (else the file's), doit_inscrire, doit_payer,
// lien_charte, warning), versions.json (the platforms' apps and their last version), licencies.db
// (the licence list offered to the program), journal.jsonl (written by the server).
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Stubs.Servers;

public partial class FederationServer : IDisposable
{
	private readonly object sync = new();
	private readonly List<JsonObject> journal = new();
	private HttpListener? listener;

	public string DataFolder { get; }
	public int Port { get; private set; }
	public string BaseUrl => $"http://127.0.0.1:{Port}/";

	public FederationServer(string dataFolder)
	{
		DataFolder = dataFolder;
		Directory.CreateDirectory(dataFolder);
		if (File.Exists(JournalPath))
			foreach (var line in File.ReadAllLines(JournalPath))
				if (line.Trim().Length > 0)
					journal.Add(JsonNode.Parse(line)!.AsObject());
	}

	private string JournalPath => Path.Combine(DataFolder, "journal.jsonl");

	/// <summary>Listens on 127.0.0.1:port, a free port when 0.</summary>
	public void Start(int port = 0)
	{
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
		listener = new HttpListener();
		listener.Prefixes.Add(BaseUrl);
		listener.Start();
		Task.Run(Loop);
	}

	public void Stop()
	{
		listener?.Close();
		listener = null;
	}

	public void Dispose() => Stop();

	/// <summary>
	/// Console entry: FederationServer DATA_FOLDER [PORT]; runs until Enter is pressed, or until
	/// stopped when it has no console input.
	/// </summary>
	public static void Run(string[] args)
	{
		using var server = new FederationServer(args.Length > 0 ? args[0] : "federation-data");
		server.Start(args.Length > 1 ? int.Parse(args[1]) : 8080);
		Console.WriteLine($"Federation API replacement on {server.BaseUrl} (data: {Path.GetFullPath(server.DataFolder)}); Enter stops it.");
		if (Console.ReadLine() == null)
			Thread.Sleep(Timeout.Infinite);
	}

	private async Task Loop()
	{
		var current = listener;
		while (current != null && current.IsListening)
		{
			HttpListenerContext context;
			try { context = await current.GetContextAsync(); }
			catch (Exception) { return; }
			_ = Task.Run(() => Serve(context));
		}
	}

	private void Serve(HttpListenerContext context)
	{
		var response = context.Response;
		try
		{
			var request = context.Request;
			var fields = ReadFields(request);
			var auth = request.Headers["Authorization"];
			var hasToken = auth != null && auth.StartsWith("Bearer ") && auth.Length > 7;
			var path = request.Url!.AbsolutePath.Trim('/');
			Answer answer;
			lock (sync)
				answer = path switch
				{
					"api/ixronix/talrelia.parties.php" => Parties(fields, hasToken),
					"api/ixronix/versions.php" => Versions(fields),
					"api/ixronix/duplimaj.php" => LicenceList(fields),
					"licencies.db" => FileAnswer(Path.Combine(DataFolder, "licencies.db")),
					"api/ixronix/activer.cle.php" or "api/ixronix/desactiver.cle.php" =>
						Refuse("Les clés d'activation ne sont pas gérées par ce serveur : la clé est refusée."),
					"api/ixronix/talrelia.client.testeur.php" => Tester(fields),
					"api/mafiche/mdp.verifier.php" => !hasToken ? Refuse("Le jeton est absent.")
						: IsPlayer(fields) ? Ok() : Refuse("Le numéro de licence ou le mot de passe est incorrect."),
					"api/classique/classijeu.client.php" => Account(fields),
					BACKUP_PATH => Backup(fields),
					_ => new Answer(404, "text/html", Encoding.UTF8.GetBytes("Page introuvable"))
				};
			response.StatusCode = answer.Status;
			response.ContentType = answer.ContentType;
			response.ContentLength64 = answer.Body.Length;
			response.OutputStream.Write(answer.Body);
		}
		catch (Exception ex)
		{
			response.StatusCode = 500;
			var body = Encoding.UTF8.GetBytes(ex.Message);
			response.ContentType = "text/html";
			response.OutputStream.Write(body);
		}
		finally
		{
			response.Close();
		}
	}

	private static Dictionary<string, string> ReadFields(HttpListenerRequest request)
	{
		var fields = new Dictionary<string, string>();
		void Add(string text)
		{
			foreach (var pair in text.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				var parts = pair.Split('=', 2);
				fields[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
			}
		}
		Add(request.Url!.Query);
		if (request.HasEntityBody)
		{
			using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
			Add(reader.ReadToEnd());
		}
		return fields;
	}

	// Answers

	private record Answer(int Status, string ContentType, byte[] Body);

	private static Answer Json(JsonObject json) => new(200, "application/json", Encoding.UTF8.GetBytes(json.ToJsonString()));

	private static Answer Ok(JsonObject? json = null)
	{
		json ??= new JsonObject();
		json["ok"] = true;
		return Json(json);
	}

	private static Answer Refuse(string error) => Json(new JsonObject { ["ok"] = false, ["erreur"] = error });

	private static Answer FileAnswer(string path) => System.IO.File.Exists(path)
		? new Answer(200, "application/octet-stream", System.IO.File.ReadAllBytes(path))
		: new Answer(404, "text/html", Encoding.UTF8.GetBytes("Le fichier demandé n'existe pas."));

	private static string Field(Dictionary<string, string> fields, string key) => fields.TryGetValue(key, out var value) ? value : "";

	// Journal: every notice and result sent is kept, and answers are read from it

	private void Record(string action, Dictionary<string, string> fields)
	{
		var entry = new JsonObject { ["action"] = action, ["heure"] = DateTime.Now.ToString("s", CultureInfo.InvariantCulture) };
		foreach (var (key, value) in fields)
			if (key != "mdp" && key != "action")
				entry[key] = value;
		journal.Add(entry);
		System.IO.File.AppendAllText(JournalPath, entry.ToJsonString() + "\n");
	}

	/// <summary>The recorded entries of an action whose fields have the given values.</summary>
	public List<JsonObject> Recorded(string action, params (string Key, string Value)[] match)
	{
		lock (sync)
			return journal.Where(e => (string?)e["action"] == action
				&& match.All(m => (string?)e[m.Key] == m.Value)).ToList();
	}

	// Players and accounts

	private IEnumerable<string[]> Lines(string fileName)
	{
		var path = Path.Combine(DataFolder, fileName);
		return System.IO.File.Exists(path)
			? System.IO.File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith('#')).Select(l => l.Split(';'))
			: Enumerable.Empty<string[]>();
	}

	private bool IsPlayer(Dictionary<string, string> fields) =>
		Lines("players.txt").Any(p => p.Length > 1 && p[0] == Field(fields, "licence") && p[1] == Field(fields, "mdp"));

	private bool IsKnownLicence(string licence) => Lines("players.txt").Any(p => p[0] == licence);

	// talrelia.parties.php

	private JsonObject? Held(string folder, string id)
	{
		var path = Path.Combine(DataFolder, folder, id + ".json");
		return System.IO.File.Exists(path) ? JsonNode.Parse(System.IO.File.ReadAllText(path))!.AsObject() : null;
	}

	/// <summary>
	/// The list entries held, each without its password; an entry without id_interne takes the one
	/// its file holds.
	/// </summary>
	private IEnumerable<(string Id, JsonObject Info)> AllHeld(string folder)
	{
		var dir = Path.Combine(DataFolder, folder);
		if (!Directory.Exists(dir))
			yield break;
		foreach (var path in Directory.GetFiles(dir, "*.json").OrderBy(p => p, StringComparer.Ordinal))
		{
			var id = Path.GetFileNameWithoutExtension(path);
			var info = JsonNode.Parse(System.IO.File.ReadAllText(path))!.AsObject();
			info.Remove("mot_de_passe");
			info["id_interne"] ??= InternalId(HeldDatabase(folder, id));
			yield return (id, info);
		}
	}

	/// <summary>
	/// The placeholder suffix the program adds to a tournament's password to make its zip password
	/// (TournamentConfigFileGenerator, EnterPasswordDialog).
	/// </summary>
	private const string TOURNAMENT_PASSWORD_SUFFIX = "<TOURNAMENT_PASSWORD_SUFFIX>";

	/// <summary>
	/// The database of a held game or tournament: held as it is (<id>.db), or inside the zip the
	/// program's generation page makes for a tournament (<id>.zip), opened with SharpZipLib as the
	/// program opens it, with the password (mot_de_passe) of its list entry; null when none is held.
	/// </summary>
	private byte[]? HeldDatabase(string folder, string id)
	{
		var dbPath = Path.Combine(DataFolder, folder, id + ".db");
		var zipPath = Path.Combine(DataFolder, folder, id + ".zip");
		if (System.IO.File.Exists(dbPath) || !System.IO.File.Exists(zipPath))
			return System.IO.File.Exists(dbPath) ? WithPublicId(System.IO.File.ReadAllBytes(dbPath), id) : null;
		var password = (string?)Held(folder, id)?["mot_de_passe"];
		using var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipPath);
		zip.Password = string.IsNullOrEmpty(password) ? null : password + TOURNAMENT_PASSWORD_SUFFIX;
		using var stream = zip.GetInputStream(zip[0]);
		using var bytes = new MemoryStream();
		stream.CopyTo(bytes);
		return WithPublicId(bytes.ToArray(), id);
	}

	/// <summary>
	/// The database with the public id it is held under when it has none (the generation page
	/// leaves an online game's at 0: the site gives it when it publishes the game).
	/// </summary>
	private static byte[] WithPublicId(byte[] database, string id) =>
		OnCopy(database, connection => connection.Execute("update tournoi set id = ? where id = 0", int.Parse(id)), true).Database;

	/// <summary>The internal id the database's tournoi table holds.</summary>
	private static string? InternalId(byte[]? database) =>
		database == null ? null : OnCopy(database, connection => connection.ExecuteScalar<string>("select id_interne from tournoi"), false).Result;

	private static (T Result, byte[] Database) OnCopy<T>(byte[] database, Func<SQLite.SQLiteConnection, T> action, bool write)
	{
		var path = Path.GetTempFileName();
		try
		{
			System.IO.File.WriteAllBytes(path, database);
			T result;
			using (var connection = new SQLite.SQLiteConnection(path, write ? SQLite.SQLiteOpenFlags.ReadWrite : SQLite.SQLiteOpenFlags.ReadOnly))
				result = action(connection);
			return (result, System.IO.File.ReadAllBytes(path));
		}
		finally
		{
			System.IO.File.Delete(path);
		}
	}

	private Answer Parties(Dictionary<string, string> fields, bool hasToken)
	{
		var action = Field(fields, "action");
		var licence = Field(fields, "licence");
		if (action == "heure_debut")
		{
			var number = Field(fields, "numero");
			var game = AllHeld("games").Where(g => g.Id == number || g.Info["numero"]?.ToString() == number).Select(g => g.Info).FirstOrDefault();
			if (game == null)
				return Refuse("Cette partie n'existe pas.");
			var answer = new JsonObject { ["heure_serveur"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture) };
			if (game["heure_debut"] != null)
				answer["heure_debut"] = (string?)game["heure_debut"];
			return Ok(answer);
		}
		if (!hasToken)
			return Refuse("Le jeton est absent.");
		switch (action)
		{
			case "liste_parties_en_ligne":
			case "liste_tournois":
			case "partie":
			case "fichier_tournoi":
				if (!IsPlayer(fields))
					return action is "partie" or "fichier_tournoi"
						? new Answer(403, "text/html", Encoding.UTF8.GetBytes("Le numéro de licence ou le mot de passe est incorrect."))
						: Refuse("Le numéro de licence ou le mot de passe est incorrect.");
				break;
			default:
				if (!IsKnownLicence(licence))
					return Refuse("Ce numéro de licence n'est pas connu.");
				break;
		}
		var id = Field(fields, "id");
		switch (action)
		{
			case "liste_parties_en_ligne":
			{
				// The day's games without a date: Paris time, a day's games from 6:00, as the program counts it.
				var date = fields.TryGetValue("date", out var d) ? d : TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris"))
					.AddHours(-6).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				var list = new JsonObject();
				foreach (var (gameId, info) in AllHeld("games").Where(g => (string?)g.Info["date"] == date))
				{
					info["deja_jouee"] = Recorded("resultats_coups", ("id", gameId), ("licence", licence)).Count > 0;
					list[gameId] = info;
				}
				return Ok(new JsonObject { ["liste"] = list });
			}
			case "liste_tournois":
			{
				var list = new JsonObject();
				foreach (var (tournamentId, info) in AllHeld("tournaments"))
				{
					var now = DateTime.Now;
					var open = DateTime.ParseExact((string)info["heure_ouverture_TL"]!, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
					var close = DateTime.ParseExact((string)info["heure_fermeture_TL"]!, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
					var mustRegister = info["doit_inscrire"] != null && (bool)info["doit_inscrire"]!;
					var mustPay = info["doit_payer"] != null && (bool)info["doit_payer"]!;
					info["doit_inscrire"] = mustRegister;
					info["doit_payer"] = mustPay;
					info["deja_inscrit"] = !mustRegister;
					info["deja_paye"] = !mustPay;
					info["deja_telecharge"] = Recorded("fichier_tournoi_recu", ("id", tournamentId), ("licence", licence)).Count > 0;
					info["deja_joue"] = Recorded("resultats_coups", ("id", tournamentId), ("licence", licence)).Count > 0;
					info["peut_telecharger"] = !mustRegister && !mustPay && now < close;
					info["charte_signee"] = true;
					info["lien_charte"] ??= "";
					info["peut_jouer"] = now < open ? "bientot" : now < close ? "encours" : "termine";
					list[tournamentId] = info;
				}
				return Ok(new JsonObject { ["liste"] = list });
			}
			case "partie":
				return HeldDatabase("games", Path.GetFileName(id)) is { } game
					? new Answer(200, "application/octet-stream", game)
					: FileAnswer(Path.Combine(DataFolder, "games", Path.GetFileName(id) + ".db"));
			case "fichier_tournoi":
				return HeldDatabase("tournaments", Path.GetFileName(id)) is { } database
					? new Answer(200, "application/octet-stream", database)
					: FileAnswer(Path.Combine(DataFolder, "tournaments", Path.GetFileName(id) + ".db"));
			case "fichier_tournoi_recu":
			case "partie_tournoi_commencee":
				if (Held("tournaments", id) == null)
					return Refuse("Ce tournoi n'existe pas.");
				Record(action, fields);
				return Ok();
			case "resultats_coups":
				if (Held("tournaments", id) == null && Held("games", id) == null)
					return Refuse("Cette partie ou ce tournoi n'existe pas.");
				Record(action, fields);
				return Ok();
			default:
				return Refuse("Action inconnue : " + action);
		}
	}

	// versions.php, duplimaj.php, talrelia.client.testeur.php

	private Answer Versions(Dictionary<string, string> fields)
	{
		var path = Path.Combine(DataFolder, "versions.json");
		if (!System.IO.File.Exists(path))
			return Refuse("Aucune version n'est publiée.");
		var versions = JsonNode.Parse(System.IO.File.ReadAllText(path))!.AsObject();
		return Ok(versions);
	}

	private Answer LicenceList(Dictionary<string, string> fields)
	{
		var path = Path.Combine(DataFolder, "licencies.db");
		if (!System.IO.File.Exists(path))
			return Ok();
		var bytes = System.IO.File.ReadAllBytes(path);
		var md5 = Convert.ToHexString(MD5.HashData(bytes));
		if (string.Equals(md5, Field(fields, "md5_licencies"), StringComparison.OrdinalIgnoreCase))
			return Ok();
		return Ok(new JsonObject
		{
			["maj_dispo"] = new JsonObject
			{
				["base_licencies"] = new JsonObject
				{
					["date"] = System.IO.File.GetLastWriteTime(path).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
					["poids"] = bytes.LongLength,
					["url"] = BaseUrl + "licencies.db"
				}
			}
		});
	}

	private Answer Tester(Dictionary<string, string> fields)
	{
		if (!IsKnownLicence(Field(fields, "licence")))
			return Refuse("Ce numéro de licence n'est pas connu.");
		Record("testeur", fields);
		return Ok();
	}

	// classijeu.client.php

	private Answer Account(Dictionary<string, string> fields)
	{
		var action = Field(fields, "action");
		string[]? AccountOf(string key, int column) => Lines("accounts.txt").FirstOrDefault(a => a.Length > 5 && a[column] == Field(fields, key));
		switch (action)
		{
			case "connexion":
				if (fields.ContainsKey("licence"))
					// The session token the sign-in gives a licensed player, which the password check then asks for.
					return IsPlayer(fields) ? Ok(new JsonObject { ["jwt"] = "jeton-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(16)) })
						: Refuse("Le numéro de licence ou le mot de passe est incorrect.");
				var account = AccountOf("login", 0);
				if (account == null || account[1] != Field(fields, "mdp"))
					return Refuse("L'identifiant ou le mot de passe est incorrect.");
				Record("connexion", fields);
				return Ok(new JsonObject { ["prenom"] = account[2], ["nom"] = account[3], ["civilite"] = account[4] });
			case "deconnexion":
				Record(action, fields);
				return Ok();
			case "creer_compte":
			{
				// The identifier is made from the names; the mail that gives it is the journal's entry.
				var login = (Field(fields, "prenom") + "." + Field(fields, "nom")).ToLowerInvariant().Replace(' ', '-');
				if (Lines("accounts.txt").Any(a => a[0] == login))
					return Refuse("L'identifiant " + login + " est déjà pris.");
				if (AccountOf("email", 5) != null)
					return Refuse("Un compte existe déjà avec cette adresse e-mail.");
				System.IO.File.AppendAllText(Path.Combine(DataFolder, "accounts.txt"), string.Join(';', login, Field(fields, "mdp"),
					Field(fields, "prenom"), Field(fields, "nom"), Field(fields, "civilite"), Field(fields, "email")) + "\n");
				fields["login"] = login;
				Record(action, fields);
				return Ok();
			}
			case "renvoyer_automail_creation_compte":
			case "reinitialiser_mdp_compte":
				if (AccountOf("email", 5) == null)
					return Refuse("Aucun compte n'a cette adresse e-mail.");
				Record(action, fields);
				return Ok();
			case "matchs_gratuits":
				if (fields.ContainsKey("nb_matchs_joues"))
					Record(action, fields);
				var counts = Recorded(action, ("id_appareil", Field(fields, "id_appareil")));
				var played = counts.Count == 0 ? 0 : counts.Max(e => int.Parse((string)e["nb_matchs_joues"]!));
				return Ok(new JsonObject { ["nb_matchs_joues"] = played.ToString() });
			default:
				return Refuse("Action inconnue : " + action);
		}
	}
}
