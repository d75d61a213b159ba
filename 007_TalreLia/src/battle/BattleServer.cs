/*
 * Battle-mode server built on the generic BaseServer. It supplies the room-name pool, room
 * creation, settings extraction and its own Id, and sends incoming battle messages to the matching
 * BattleGameRoom. For each handled message, MessageReceived casts the payload, looks up the room
 * ID it names in GameRooms and calls a room method with this server and usually the sender ID. A
 * payload of the wrong type or an unknown room ID throws instead of being ignored. Message types
 * not handled here go to the base handler.
 */
using System;
using System.Collections.Generic;
using TalreLia.battle;
using TalreLia.tools;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net.Sockets;
using TalreLia.game;
using CommunityToolkit.Maui.Core.Extensions;
using TalreLia.utils;
using TalreLia.connection.clientserver;

namespace TalreLia.battle
{
	public class BattleServer : BaseServer<BattleGameRoom, BattleSettings, DuplicateTimeSettings, BattleRoundPlayerInfo,
        BattleRoundResult, BattleSpecPlayerInfo, BestTimedWordPayload, CreateBattleRoomPayload, BattleSettingsPayload, BattleGameSettingsPayload>
	{

		/// <summary>
		/// Built once per process from a random 8-digit number (Random.Next excludes the upper
		/// bound). Nothing checks it against other servers.
		/// </summary>
		private static readonly string ServerId = "server" + new Random().Next(10000000, 99999999);

		/// <summary>
		/// Pool of names for rooms.
		/// </summary>
		private static readonly List<string> BattleBaseRoomNames = new List<string>() {
			"Aignan", "Aimargues", "Alès", "Aramon", "Arles", "Baillargues", "Bayonne",
			"Beaucaire", "Beauvoisin", "Bellegarde", "Béziers", "Bouillargues", "Brocas", "Cabannes", "Caissargues",
			"Carcassonne", "Carthage", "Casteljaloux", "Castries", "Cavaillon", "Céret", "Collioure", "Dax", "Eauze",
			"El Jem", "Eyguières", "Eyragues", "Fontvieille", "Fréjus", "Frontignan", "Garons", "Générac", "Istres",
			"Lunel", "Lutèce", "Maillane", "Malaga", "Marciac", "Marguerittes", "Marsillargues", "Mauguio", "Millas",
			"Mimizan", "Mollégès", "Morcenx", "Moussac", "Mugron", "Nérac", "Nîmes", "Nogaro", "Orthez", "Pélissanne",
			"Pérols",
			"Pompéi", "Pula", "Remoulins", "Rieumes", "Rodilhan", "Rome", "Roquefort", "Roubaix", "Saragosse", "Sénas",
			"Sommières",
			"Soustons", "Syracuse", "Tarascon", "Tarragone", "Tartas", "Teyran", "Valence", "Vallabrègues", "Vauvert",
			"Vendargues", "Vergèze", "Vérone"
		};

        public BattleServer(int port) : base(port, new BattlePayloadHelper())
		{
        }


		public override string Id { get { return ServerId; } }

		/// <summary>
		/// Returns a new copy on each call, so changing the returned list never changes the static
		/// pool.
		/// </summary>
		protected override List<string> GetBaseRoomNames { get { return new List<string>(BattleBaseRoomNames); } }

		protected override void MessageReceived(Socket srcSocket, Message message)
		{
			// Every case has the same shape: cast with 'as', throw if the cast gives null, throw
			// if GameRooms lacks the room ID, otherwise call the room. These exceptions go up to
			// whoever called MessageReceived.
			switch (message.MessageType)
			{
				case MessageType.REQUEST_START_NEW_GAME:
					GameRoomIdPayload gameRoomIdPayload_RESTART = message.Payload as GameRoomIdPayload;
					if (gameRoomIdPayload_RESTART != null)
					{
						if (GameRooms.ContainsKey(gameRoomIdPayload_RESTART.GameRoomId))
						{
							// The room gets the sender ID, so it knows which player asked to
							// restart.
							GameRooms[gameRoomIdPayload_RESTART.GameRoomId].TryRequestStartNewGame(this, message.SenderId);
						}
						else
						{
							throw new System.Exception("GameRooms should contain game room ID");
						}
					}
					else
					{
						throw new System.Exception("Bad GameRoomIdPayload");
					}

					break;

				case MessageType.PLAYER_REQUEST_GAME:
					GameRoomIdPayload gameRoomIdPayload_REQUEST = message.Payload as GameRoomIdPayload;
					if (gameRoomIdPayload_REQUEST != null)
					{
						if (GameRooms.ContainsKey(gameRoomIdPayload_REQUEST.GameRoomId))
						{
							GameRooms[gameRoomIdPayload_REQUEST.GameRoomId].PlayerRequestGame(this, message.SenderId);
						}
						else
						{
							throw new System.Exception("GameRooms should contain gameRoomId");
						}
					}
					else
					{
						throw new System.Exception("Bad GameRoomIdPayload");
					}

					break;

				case MessageType.GENERATE_NEW_GAME:
					GameRoomIdPayload gameRoomIdPayload_GENERATE = message.Payload as GameRoomIdPayload;
					if (gameRoomIdPayload_GENERATE != null)
					{
						string gameRoomId = gameRoomIdPayload_GENERATE.GameRoomId;
						if (GameRooms.ContainsKey(gameRoomId))
						{
							// Unlike the other cases, this call gets no sender ID.
							GameRooms[gameRoomId].GenerateNewGame(this);
						}
						else
						{
							throw new System.Exception("GameRooms should contain gameRoomId");
						}
					}
					else
					{
						throw new System.Exception("Bad GameRoomIdPayload");
					}

					break;

				// TOP_NOT_FOUND and TOP_FOUND share WordFoundPayload and pass the round number,
				// word and found time; only the room method called tells them apart.
				case MessageType.TOP_NOT_FOUND:
					WordFoundPayload topNotFoundPayload = message.Payload as WordFoundPayload;
					if (topNotFoundPayload != null)
					{
						if (GameRooms.ContainsKey(topNotFoundPayload.GameRoomId))
						{
							GameRooms[topNotFoundPayload.GameRoomId].TopNotFound(this, message.SenderId,
								topNotFoundPayload.RoundNum, topNotFoundPayload.Word, topNotFoundPayload.FoundTimeMs);
						}
						else
						{
							throw new System.Exception("GameRooms should contain gameRoomId");
						}
					}
					else
					{
						throw new System.Exception("Bad topNotFoundPayload");
					}

					break;


				case MessageType.TOP_FOUND:
					WordFoundPayload WordFoundPayload = message.Payload as WordFoundPayload;
					if (WordFoundPayload != null)
					{
						if (GameRooms.ContainsKey(WordFoundPayload.GameRoomId))
						{
							GameRooms[WordFoundPayload.GameRoomId].TopFound(this, message.SenderId,
								WordFoundPayload.RoundNum, WordFoundPayload.Word, WordFoundPayload.FoundTimeMs);
						}
						else
						{
							throw new System.Exception("GameRooms should contain gameRoomId");
						}
					}
					else
					{
						throw new System.Exception("Bad WordFoundPayload");
					}

					break;

				// The payload carries only the room ID and round number; the penalty length is not
				// part of the message.
				case MessageType.TRIGGER_PENALTY:
					RoundNumPayload triggerPenaltyRoundNumPayload = message.Payload as RoundNumPayload;
					if (triggerPenaltyRoundNumPayload != null)
					{
						if (GameRooms.ContainsKey(triggerPenaltyRoundNumPayload.GameRoomId))
						{
							GameRooms[triggerPenaltyRoundNumPayload.GameRoomId].TriggerPenalty(this, message.SenderId, triggerPenaltyRoundNumPayload.RoundNum);
						}
						else
						{
							throw new System.Exception("GameRooms should contain gameRoomId");
						}
					}
					else
					{
						throw new System.Exception("Bad RoundNumPayload");
					}

					break;

				// Every other message type is handled by BaseServer.
				default: base.MessageReceived(srcSocket, message); break;
			}
		}


		/// <summary>
		/// French user-facing text, returned when no arena can be created because all are in use.
		/// </summary>
		protected override string RoomCreationFailureMessage
		{
			get
			{
				return "Impossible de créer une arène car toutes les arènes sont actuellement utilisées.";
			}
		}

		protected override VocLevel GetVocLevel(BattleGameSettingsPayload gameSettingsPayload)
		{
			return gameSettingsPayload.VocLevel;
		}

		/// <summary>
		/// Same lookup-and-throw pattern as MessageReceived. It forwards the duplicate time
		/// settings and chrono options, with the sender ID, to the room's TryUpdateTimeSettings.
		/// </summary>
		protected override void TimeSettingsReceived(Message message)
		{
			if (message.Payload is BattleTimeSettingsPayload battleTimeSettingsPayload)
			{
				string gameRoomId = battleTimeSettingsPayload.GameRoomId;
				if (GameRooms.ContainsKey(gameRoomId))
				{
					GameRooms[gameRoomId].TryUpdateTimeSettings(this, message.SenderId, battleTimeSettingsPayload.TimeSettings, battleTimeSettingsPayload.ChronoOptions);
				}
				else
				{
					throw new System.Exception("GameRooms should contain gameRoomId");
				}
			}
			else
			{
				throw new System.Exception("Bad BattleTimeSettingsPayload");
			}
		}

		protected override BattleSettings GetSettingsFromSettingsPayload(BattleSettingsPayload settingsPayload)
		{
			return settingsPayload.BattleSettings;
		}

		/// <summary>
		/// Builds the room from the creation payload's game, time, chrono and battle settings and
		/// the roomName chosen by the caller.
		/// </summary>
		protected override BattleGameRoom CreateGameRoom(CreateBattleRoomPayload createRoomPayload, string roomName)
		{
			return new BattleGameRoom(
				DatabaseTool.GenerateSimpleUuid,
				roomName,
				createRoomPayload.GameSettings, createRoomPayload.IsJokerGame, createRoomPayload.OdsNum,
				createRoomPayload.VocLevel,
				createRoomPayload.TimeSettings, createRoomPayload.ChronoOptions, createRoomPayload.BattleSettings);
		}

		/// <summary>
		/// Takes its mode string from BattleConnector.OnlineMode, so the server and that connector
		/// report the same value.
		/// </summary>
		public override string OnlineMode {  get { return BattleConnector.OnlineMode; }}
    }
}
