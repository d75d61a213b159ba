/*
 * A serializable collection type for topping game results, built entirely from
 * GameResults<ToppingGameResult> and the IGameResults contract.
 */
using System;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using Newtonsoft.Json;

namespace TalreLia.utils
{
    [Serializable]
    public class ToppingGameResults : GameResults<ToppingGameResult>, IGameResults
    {

    }
}
