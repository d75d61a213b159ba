/*
 * Sends a color as a hex string under hexa_color. A null color travels as a null string, and the
 * private Color property turns the string back into a MAUI Color, keeping null as null.
 */
using System;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class ColorPayload : Payload
{
    public const string HEXA_COLOR_KEY = "hexa_color";

    [JsonProperty(HEXA_COLOR_KEY)] public string HexaColor { get; set; }

    private Color Color => (HexaColor != null) ? Color.FromArgb(HexaColor) : null;

    public ColorPayload(Color color)
    {
        this.HexaColor = (color != null) ? TalreLia.utils.Colors.GetHexString(color) : null;
    }

    [JsonConstructor]
    public ColorPayload(string payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        this.HexaColor = (string)jObject[HEXA_COLOR_KEY];
    }
}
