/*
 * Empty common base of the payload classes, letting PayloadHelper return any of them through one
 * type.
 */
using TalreLia.connection.clientserver;
using TalreLia.battle;
using TalreLia.game;
using TalreLia.utils;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static TalreLia.utils.GameGenerator;

namespace TalreLia.connection.clientserver;

public class Payload
{
    
}
