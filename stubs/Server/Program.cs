// Stand-in for the game server: answers the action codes that OnlineFeatures, ClanManager, ClanQuests,
// OnlineMarket, SpecialOfferManager and MineGateDialog send, on 127.0.0.1, from state kept in memory.
// Replies are JSON, or "code - text" where code 1 is success. The hash the game sends is not checked.
// Settings: port from args[0] or GAME_SERVER_PORT (default 8642); GAME_PERIOD_SECONDS, the length of a
// leaderboard and clan quest period (default a week); GAME_CONTENT_DIR, a folder served under /content/
// whose offers.json (a JSON list of special offers) answers action 50.
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json;

// Serves every request in turn on this one thread: a /content/ path is answered from a file, and a
// numeric action in the query string is answered by Store.Handle from the form fields in the body.
// Store keeps all players, clans, market items, invitations and period state in memory, so
// everything is lost when the process ends. Each Handle call first closes any finished leaderboard
// and quest periods, then finds or creates the calling player from myId before acting. Replies are
// dictionaries or anonymous objects serialized by Newtonsoft.Json, or plain "code - text" strings.
// A first argument that is not a number makes int.Parse throw before anything listens, while an
// unparsable port variable falls back to 8642.
int port = args.Length > 0 ? int.Parse(args[0]) : int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out var p) ? p : 8642;
// The period is parsed with the invariant culture and falls back to 7 * 86400 = 604800 seconds; a
// missing content folder leaves contentDir null, so no file is served and action 50 finds no
// offers.
var store = new Store(Environment.GetEnvironmentVariable("GAME_CONTENT_DIR"),
    double.TryParse(Environment.GetEnvironmentVariable("GAME_PERIOD_SECONDS"), NumberStyles.Float, CultureInfo.InvariantCulture, out var ps) ? ps : 7 * 86400);
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Game server stand-in listening on http://127.0.0.1:{port}/");
// GetContext blocks until the next request, and each request is finished before the next is taken,
// so Store is never used by two requests at once.
while (true)
{
    var ctx = listener.GetContext();
    int status = 200;
    byte[] body;
    // Any exception thrown while answering, such as a bad cast or a missing dictionary key,
    // becomes a 500 carrying the exception message, and the loop goes on; state changed before the
    // throw is kept.
    try
    {
        string path = ctx.Request.Url!.AbsolutePath;
        // The action code comes from the query string, while its arguments come from the
        // url-encoded body that Form.Read parses.
        string action = ctx.Request.QueryString["action"];
        // "/content/" is 9 characters, so "/content/offers.json" gives "offers.json"; a content
        // path with no matching file falls through to the action check.
        if (path.StartsWith("/content/") && store.ContentFile(path.Substring(9)) is string file)
            body = File.ReadAllBytes(file);
        else if (action != null && int.TryParse(action, out int code))
            body = Encoding.UTF8.GetBytes(store.Handle(code, Form.Read(ctx.Request)));
        else { status = 404; body = Encoding.UTF8.GetBytes("not found"); }
    }
    catch (Exception e) { status = 500; body = Encoding.UTF8.GetBytes(e.Message); }
    // The status must be set before any body bytes are written.
    ctx.Response.StatusCode = status;
    ctx.Response.OutputStream.Write(body);
    // Close sends the response and frees the connection for the next GetContext.
    ctx.Response.Close();
}

/// <summary>
/// Parses an application/x-www-form-urlencoded body into a field map.
/// </summary>
static class Form
{
    public static Dictionary<string, string> Read(HttpListenerRequest req)
    {
        var f = new Dictionary<string, string>();
        // The body is read as UTF-8 whatever the content type says; an empty body gives an empty
        // map, so every field then reads as missing.
        string text = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
        foreach (var kv in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            // Only pairs with a non-empty key before '=' are kept, and a repeated key keeps its
            // last value; "a=1&b=x%20y" gives a = "1" and b = "x y".
            int e = kv.IndexOf('=');
            if (e > 0) f[WebUtility.UrlDecode(kv[..e])] = WebUtility.UrlDecode(kv[(e + 1)..]);
        }
        return f;
    }
}

/// <summary>
/// One player, keyed by the id handed out by action 1; the profile strings are stored and echoed
/// exactly as the game sent them.
/// </summary>
class Player
{
    /// <summary>
    /// clan is -1 while the player belongs to no clan.
    /// </summary>
    public long Id, clan = -1;
    public string fbId = "", gcId = "", gpgsId = "", name = "", charakter = "0", lang = "", unlockIds = "";
    public string magic = "", health = "", level = "", xp = "", selectedMine = "", mineId = "", depth = "";
    public List<Dictionary<string, object>> items = new(), gifts = new(), ldbRewards = new(), questRewards = new();
    /// <summary>
    /// Mine id mapped to the best score sent for that mine and the heroic flag that came with it.
    /// </summary>
    public Dictionary<string, (long score, bool heroic)> scores = new();
    /// <summary>
    /// Ids of players who asked this player, as a clan member, to be let into the clan.
    /// </summary>
    public HashSet<long> askedBy = new();
    public List<string> invitedJoined = new(); // Facebook friends who first came in after this player listed them
    /// <summary>
    /// Target player id mapped to the UTC time this player last poked or gifted them.
    /// </summary>
    public Dictionary<long, DateTime> poked = new(), gifted = new();
}

/// <summary>
/// A clan and its progress in the current period.
/// </summary>
class Clan
{
    /// <summary>
    /// week is the xp gained this period and ranks the leaderboard, while xp is the lifetime total
    /// that gives the level; lastCrystals is the quest reward of the last closed period.
    /// </summary>
    public long Id, founder, xp, week, lastCrystals;
    public string name = "", message = "";
    public List<long> members = new();
    public Dictionary<long, long> invited = new(); // invited player -> inviter
    /// <summary>
    /// Progress of the current period, indexed like counterFields.
    /// </summary>
    public long[] counters = new long[10];
    /// <summary>
    /// The three counter indexes that are this period's quests.
    /// </summary>
    public int[] quests = new int[3];
    public List<Dictionary<string, object>> lastQuests = new();
    /// <summary>
    /// Stays null until the first period closes, which is why action 32 adds data3 only when it is
    /// set.
    /// </summary>
    public Dictionary<string, object> lastValues;
}

/// <summary>
/// Holds all server state and answers every action code.
/// </summary>
class Store
{
    // Quest ids are the indexes of the counters that action 30 sends.
    static readonly string[] counterFields = { "coins", "items", "meters", "stones", "nearMisses", "worms", "bombs", "magic", "healthPotions", "spiders" };
    /// <summary>
    /// Per-member quest targets by counter index, scaled in QuestLimit; "meters" in a clan of 4
    /// needs 3000 * 4 = 12000.
    /// </summary>
    static readonly long[] questLimits = { 5000, 100, 3000, 200, 50, 50, 50, 50, 20, 50 };
    /// <summary>
    /// Crystals for quest slots 0, 1 and 2, which sum to the 30 that action 31 reports.
    /// </summary>
    static readonly long[] questRewards = { 5, 10, 15 };
    /// <summary>
    /// Place 1 earns 30, places 2 and 3 earn 20, places 4 to 10 earn 10, and place 11 or lower
    /// matches no row and earns 0.
    /// </summary>
    static readonly (string place, int from, int to, long reward)[] ldbTable = { ("1", 1, 1, 30), ("2-3", 2, 3, 20), ("4-10", 4, 10, 10) };
    /// <summary>
    /// Checked only when joining through action 14 and when sampling clans in action 23.
    /// </summary>
    const int maxMembers = 60;
    /// <summary>
    /// Level is 1 + xp / 10000 in whole numbers: xp 25000 gives level 3 and nextLevelXP 30000.
    /// </summary>
    const long levelXp = 10000;

    readonly Dictionary<long, Player> players = new();
    readonly Dictionary<long, Clan> clans = new();
    readonly Dictionary<string, Dictionary<string, object>> market = new();
    readonly Dictionary<string, HashSet<long>> invitedBy = new(); // Facebook id -> players who listed it before it came in
    readonly string contentDir;
    readonly double period;
    /// <summary>
    /// The first period starts when the server starts; lastReset stays at MinValue until a period
    /// has closed, and WithReset then leaves its key out.
    /// </summary>
    DateTime periodStart = DateTime.UtcNow, lastReset = DateTime.MinValue;
    List<Dictionary<string, object>> lastLdb = new();
    /// <summary>
    /// Ids start at 1 because Handle refuses any myId of 0 or below.
    /// </summary>
    long nextId = 1, nextClan = 1;
    /// <summary>
    /// Counts closed periods and shifts which quests NewQuests picks.
    /// </summary>
    int periodNum;

    public Store(string contentDir, double period) { this.contentDir = contentDir; this.period = period; }

    /// <summary>
    /// Everything is refused when no folder was set, as is any relative path containing "..";
    /// otherwise the combined path is returned only when a file exists there.
    /// </summary>
    public string ContentFile(string rel)
    {
        if (contentDir == null || rel.Contains("..")) return null;
        string f = Path.Combine(contentDir, rel);
        return File.Exists(f) ? f : null;
    }

    static string Ok => "1 - ok";
    static string Json(object o) => JsonConvert.SerializeObject(o);
    static string S(Dictionary<string, string> f, string k) => f.TryGetValue(k, out var v) ? v : "";
    /// <summary>
    /// A missing or non-numeric field gives -1, which the checks below treat as absent, such as
    /// myId &lt;= 0 and the coins &gt;= 0 test.
    /// </summary>
    static long L(Dictionary<string, string> f, string k) => long.TryParse(S(f, k), out var v) ? v : -1;
    /// <summary>
    /// The "o" format writes a round-trip ISO 8601 time.
    /// </summary>
    static string Date(DateTime d) => d.ToString("o", CultureInfo.InvariantCulture);

    /// <summary>
    /// Rollover runs before anything else so every action sees the current period; actions 1 and 50
    /// are answered without a player.
    /// </summary>
    public string Handle(int action, Dictionary<string, string> f)
    {
        Rollover();
        if (action == 1) return AskId(f);
        if (action == 50) return Offers(f);
        // An id this run did not hand out (the game keeps its id across server restarts) is taken on.
        long myId = L(f, "myId");
        // A missing myId reads as -1 and lands here.
        if (myId <= 0) return "101 - unknown player";
        // nextId is raised past an adopted id so AskId cannot hand it out again: taking on id 40
        // leaves nextId at 41 or more.
        if (!players.TryGetValue(myId, out var me)) { players[myId] = me = new Player { Id = myId }; nextId = Math.Max(nextId, myId + 1); }
        // clan stays null when the player has no clan or the clan no longer exists, and most clan
        // actions refuse on that.
        clans.TryGetValue(me.clan, out var clan);
        switch (action)
        {
            case 3: SetIds(me, f); return Ok;
            // withMe is true, so the caller's own score is listed too; only players with a score
            // for the requested mine are included.
            case 4: return Json(new { data = Friends(me, f, true).Where(x => x.scores.ContainsKey(S(f, "mineId"))).Select(x => ScoreRow(x, S(f, "mineId"))) });
            case 5:
                {
                    string mine = S(f, "mineId");
                    long score = L(f, "score");
                    // Only a strictly higher score replaces the stored one, and its heroic flag
                    // comes along; with 900 stored, sending 700 still replies lastScore 900.
                    if (!me.scores.TryGetValue(mine, out var old) || old.score < score) me.scores[mine] = (score, S(f, "heroic") == "1");
                    return Json(new { lastScore = me.scores[mine].score });
                }
            case 6:
                {
                    // Fields denyId0 to denyId5 each hold a comma- or semicolon-separated list of
                    // item ids not to show.
                    var deny = new HashSet<string>(Enumerable.Range(0, 6).SelectMany(i => Ids(S(f, "denyId" + i))));
                    // Up to 20 unsold items of other sellers, in the dictionary's enumeration
                    // order.
                    return Json(new { data = market.Values.Where(m => !(bool)m["sold"] && (long)m["seller"] != me.Id && !deny.Contains((string)m["Id"])).Take(20).Select(MarketRow) });
                }
            case 7:
                {
                    var item = ItemFromForm(f, "baseName", "quality", i => "effect" + i, i => "effect" + i + "params");
                    // The "N" format gives 32 hex digits with no dashes, used both as the market
                    // key and as the item's Id.
                    string id = Guid.NewGuid().ToString("N");
                    item["Id"] = id; item["cost"] = S(f, "cost"); item["itemType"] = S(f, "itemType");
                    item["seller"] = me.Id; item["sold"] = false;
                    market[id] = item;
                    return "1 - " + id;
                }
            case 8:
                {
                    // An unknown item id and a sold one give the same reply.
                    if (!market.TryGetValue(S(f, "itemId"), out var m) || (bool)m["sold"]) return "0 - item was sold";
                    if ((long)m["seller"] == me.Id) return "3 - own item";
                    // Marking the item sold is all a purchase does here: it stays in market and
                    // keeps appearing in the seller's action 9 list with sold "1".
                    m["sold"] = true; m["buyer"] = me.Id;
                    return Ok;
                }
            // The seller's own items, sold ones included.
            case 9: return Json(new { data = market.Values.Where(m => (long)m["seller"] == me.Id).Select(MarketRow) });
            case 11:
                {
                    string name = S(f, "name").Trim(), myName = S(f, "myName").Trim();
                    // The clan name must be 1 to 15 characters after trimming and unique ignoring
                    // case.
                    if (name.Length == 0 || name.Length > 15 || clans.Values.Any(c => string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase))) return "102 - wrong clan name";
                    if (myName.Length == 0 || myName.Length > 20) return "103 - wrong name";
                    var c = new Clan { Id = nextClan++, name = name, message = S(f, "message"), founder = me.Id };
                    // Quests are seeded from the clan id, so clans created in the same period
                    // usually start on different quests.
                    c.quests = NewQuests(c.Id);
                    clans[c.Id] = c;
                    // Enter also takes the founder out of any clan they were in before.
                    Enter(me, c, myName);
                    return JoinReply(c);
                }
            case 12:
                if (clan == null) return "3 - not in clan";
                // Messages over 150 characters are refused, and accepted ones are stored
                // untrimmed.
                if (S(f, "message").Length > 150) return "2 - message too long";
                clan.message = S(f, "message");
                return Ok;
            case 13:
                {
                    string name = S(f, "name");
                    // An empty name matches every clan, giving the first 20.
                    return Json(new { data = clans.Values.Where(c => c.name.Contains(name, StringComparison.OrdinalIgnoreCase)).Take(20).Select(ClanRow) });
                }
            case 14:
                {
                    if (!clans.TryGetValue(L(f, "clanID"), out var c)) return "3 - no such clan";
                    // The full check is skipped for a current member, so rejoining one's own full
                    // clan still succeeds.
                    if (c.members.Count >= maxMembers && me.clan != c.Id) return "14 - clan full";
                    Enter(me, c, S(f, "myName").Trim());
                    return JoinReply(c);
                }
            case 15:
                if (clan == null) return "102 - not in clan";
                // The stats are replaced on every call, and a field that is missing becomes "".
                me.health = S(f, "myHealth"); me.magic = S(f, "myMagic"); me.level = S(f, "myLevel"); me.xp = S(f, "myXp");
                me.items.Clear();
                // Slots 0 to 5 are read, and a slot is used only when its baseItem field is
                // present.
                for (int c = 0; c < 6; c++)
                    if (f.ContainsKey("baseItem" + c))
                    {
                        // Effect fields carry the effect number and then the slot: effect 1 of
                        // slot 0 is "eff10" with parameters in "eff1p0".
                        var item = ItemFromForm(f, "baseItem" + c, "quality" + c, i => "eff" + i + c, i => "eff" + i + "p" + c);
                        item["ownerId"] = me.Id.ToString();
                        me.items.Add(item);
                    }
                return Ok;
            // items2 holds every member's items in one list, each tagged with ownerId so the game
            // can match them to members.
            case 16:
                if (clan == null) return "2 - not in clan";
                return Json(new Dictionary<string, object>
                {
                    ["items"] = clan.members.Select(id => MemberRow(players[id], me)),
                    ["items2"] = clan.members.SelectMany(id => players[id].items),
                    ["clanName"] = clan.name, ["clanMessage"] = clan.message, ["clanXp"] = clan.xp,
                    ["level"] = 1 + clan.xp / levelXp, ["nextLevelXP"] = (1 + clan.xp / levelXp) * levelXp, ["founderId"] = clan.founder,
                });
            case 17:
                if (clan == null) return "2 - not in clan";
                Leave(me);
                return Ok;
            case 18:
                {
                    if (clan == null) return "2 - not in clan";
                    if (clan.founder != me.Id) return "3 - only the founder can kick";
                    if (!players.TryGetValue(L(f, "uId"), out var who) || who.clan != clan.Id) return "2 - not a member";
                    Leave(who);
                    return Ok;
                }
            case 19:
                {
                    if (clan == null) return "2 - not in clan";
                    // A missing or negative sum adds nothing, because L gives -1 and Max clamps it
                    // to 0.
                    long sum = Math.Max(0, L(f, "scoreSum"));
                    clan.xp += sum; clan.week += sum;
                    return Ok;
                }
            case 20:
                {
                    // resetAfter is the number of seconds left in the current period: one day into
                    // a 604800-second period gives 518400.
                    var reply = new Dictionary<string, object> { ["data"] = LdbRows(), ["resetAfter"] = (periodStart.AddSeconds(period) - DateTime.UtcNow).TotalSeconds };
                    // Adds p1 to p3 and r1 to r3, the place labels and rewards of the leaderboard
                    // table.
                    for (int i = 0; i < ldbTable.Length; i++) { reply["p" + (i + 1)] = ldbTable[i].place; reply["r" + (i + 1)] = ldbTable[i].reward; }
                    return Json(reply);
                }
            case 21:
                {
                    if (!players.TryGetValue(L(f, "toAskId"), out var who) || who.clan < 0) return "3 - player not in a clan";
                    // HashSet.Add returns false for a repeat, so each player can ask a given
                    // member only once until that ask is cleared by actions 29, 33 or 43.
                    if (!who.askedBy.Add(me.Id)) return "7 - already asked";
                    if (S(f, "myName").Length > 0) me.name = S(f, "myName");
                    return Ok;
                }
            case 22:
                {
                    // The rewards are copied with ToList before being cleared, so the reply keeps
                    // them; data is the table frozen at the last rollover.
                    var reply = new Dictionary<string, object> { ["rewardData"] = me.ldbRewards.ToList(), ["data"] = lastLdb };
                    me.ldbRewards.Clear();
                    return Json(WithReset(reply, "lastReset"));
                }
            case 23:
                {
                    var friends = Friends(me, f, false).Where(x => x.clan >= 0).ToList();
                    // The distinct clans of the listed friends, skipping ids of clans that no
                    // longer exist.
                    var friendClans = friends.Select(x => x.clan).Distinct().Where(clans.ContainsKey).Select(id => clans[id]).ToList();
                    // Up to five clans with the most total xp that still have room and are neither
                    // the caller's own clan nor a friend's.
                    var sample = clans.Values.Where(c => c.Id != me.clan && !friendClans.Contains(c) && c.members.Count < maxMembers).OrderByDescending(c => c.xp).Take(5).ToList();
                    return Json(new
                    {
                        data = friendClans.Select(ClanRow), members = friends.Select(x => MemberRow(x, me)),
                        sampleClans = sample.Select(ClanRow), sampleMembers = sample.SelectMany(c => c.members).Select(id => MemberRow(players[id], me)),
                    });
                }
            case 24:
                me.selectedMine = S(f, "selectedMine");
                // The field name is read as the game spells it, and mine and depth change only
                // when it is sent.
                if (f.ContainsKey("lastDeatdMine")) { me.mineId = S(f, "lastDeatdMine"); me.depth = S(f, "lastDeathDepth"); }
                // Unlike SetIds, these two are overwritten even when missing, becoming "".
                me.charakter = S(f, "charakter"); me.lang = S(f, "myLang");
                return Ok;
            case 25:
                // Each member row is copied into a new dictionary so the three mine fields can be
                // added.
                return Json(new { data = Friends(me, f, false).Select(x => new Dictionary<string, object>(MemberRow(x, me)) { ["selectedMine"] = x.selectedMine, ["mineId"] = x.mineId, ["depth"] = x.depth }) });
            case 27:
                // The list is never cleared, so the same ids come back on every call.
                return Json(new { data = me.invitedJoined.Select(id => new { ivitedFB = id }) });
            case OnlineActionType.REQ_4_UNLOCK:
                me.unlockIds = S(f, "ids");
                return Ok;
            case 29:
            // Action 29 invites a player; action 33 works only when an invitation already exists.
            // Either one records the caller as the inviter, replacing an earlier one, and removes
            // the invitee's own ask from the caller's askedBy.
            case 33:
                {
                    if (clan == null) return "2 - not in clan";
                    if (!players.TryGetValue(L(f, "invitedId"), out var who)) return "5 - unknown player";
                    if (who.clan == clan.Id) return "4 - already a member";
                    if (action == 33 && !clan.invited.ContainsKey(who.Id)) return "6 - not invited";
                    clan.invited[who.Id] = me.Id;
                    me.askedBy.Remove(who.Id);
                    return Ok;
                }
            case 30:
                {
                    if (clan == null) return "102 - not in clan";
                    // The current counters are added only when coins is present and not negative;
                    // any other missing counter field adds 0.
                    if (L(f, "coins") >= 0)
                        for (int i = 0; i < counterFields.Length; i++) clan.counters[i] += Math.Max(0, L(f, counterFields[i]));
                    // Runs are separated by '|' and fields by ';', and the last field of each run
                    // is not read; "10;2;300;x" adds 10 coins, 2 items and 300 meters. Negative or
                    // unparsable values add 0.
                    foreach (var run in S(f, "pastData").Split('|', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var v = run.Split(';');
                        for (int i = 0; i < counterFields.Length && i < v.Length - 1; i++) clan.counters[i] += long.TryParse(v[i], out var n) && n > 0 ? n : 0;
                    }
                    return Ok;
                }
            case 31:
                {
                    if (clan == null) return "102 - not in clan";
                    // crystals is the sum of the slot rewards, 5 + 10 + 15 = 30.
                    var reply = new Dictionary<string, object> { ["resetTime"] = (periodStart.AddSeconds(period) - DateTime.UtcNow).TotalSeconds, ["crystals"] = questRewards.Sum() };
                    for (int i = 0; i < 3; i++)
                        reply["m" + i] = new { id = (long)clan.quests[i], limit = QuestLimit(clan, i), reward = questRewards[i], all = clan.counters[clan.quests[i]], giver = (long)(i + 1) };
                    return Json(reply);
                }
            case 32:
                {
                    if (clan == null) return "102 - not in clan";
                    // crystals and data2 describe the last closed period, and data is the caller's
                    // own pending quest rewards, cleared after this reply.
                    var reply = new Dictionary<string, object> { ["crystals"] = clan.lastCrystals, ["data"] = me.questRewards.ToList(), ["data2"] = clan.lastQuests };
                    if (clan.lastValues != null) reply["data3"] = new[] { clan.lastValues };
                    me.questRewards.Clear();
                    return Json(WithReset(reply, "resetTime"));
                }
            case 34:
                {
                    if (!clans.TryGetValue(L(f, "clanId"), out var c)) return "3 - no such clan";
                    // Lists the members of any clan by id, whether or not the caller belongs to
                    // it.
                    return Json(new { clanId = c.Id, data = c.members.Select(id => MemberRow(players[id], me)) });
                }
            case 40:
                if (clan == null) return "2 - not in clan";
                // A missing target id is stored under -1; MemberRow shows canPoke "False" toward
                // the target for a day after this.
                me.poked[L(f, "poked")] = DateTime.UtcNow;
                return Ok;
            case 41:
                {
                    // Clans holding an invitation for the caller.
                    var inviting = clans.Values.Where(c => c.invited.ContainsKey(me.Id)).ToList();
                    var reply = new Dictionary<string, object>
                    {
                        ["data"] = inviting.Select(ClanRow),
                        ["data2"] = inviting.Where(c => players.ContainsKey(c.invited[me.Id])).Select(c => MemberRow(players[c.invited[me.Id]], me)),
                        ["data3"] = players.Values.Where(x => x.askedBy.Contains(me.Id)).Select(x => MemberRow(x, me)),
                        ["data4"] = me.askedBy.Where(players.ContainsKey).Select(id => MemberRow(players[id], me)),
                    };
                    if (clan != null) reply["clan"] = clan.Id;
                    return Json(reply);
                }
            case 42:
                // Declining drops the invitation only from clans where the given userId was the
                // inviter.
                foreach (var c in clans.Values) if (c.invited.TryGetValue(me.Id, out var by) && by == L(f, "userId")) c.invited.Remove(me.Id);
                return Ok;
            case 43:
                me.askedBy.Remove(L(f, "userId"));
                return Ok;
            case 44:
                return Json(new
                {
                    data = Friends(me, f, false).Where(x => clan == null || x.clan != clan.Id).Select(x =>
                    {
                        var row = MemberRow(x, me);
                        if (clan != null && clan.invited.ContainsKey(x.Id)) row["state"] = "0";
                        return row;
                    })
                });
            case 47:
                return Json(new { data = Friends(me, f, false).Select(x => MemberRow(x, me)) });
            case 48:
                {
                    if (!players.TryGetValue(L(f, "toId"), out var who)) return "3 - unknown player";
                    // One gift per receiver per UTC calendar day: a gift at 23:50 allows another
                    // at 00:10.
                    if (me.gifted.TryGetValue(who.Id, out var when) && when.Date == DateTime.UtcNow.Date) return "14 - one gift a day";
                    var item = ItemFromForm(f, "baseName", "quality", i => "effect" + i, i => "effect" + i + "params");
                    item["durability"] = S(f, "durability");
                    // The sender's social ids travel with the gift so the receiver can tell who
                    // sent it.
                    item["fbId"] = me.fbId; item["gcId"] = me.gcId; item["gpgsId"] = me.gpgsId;
                    who.gifts.Add(item);
                    me.gifted[who.Id] = DateTime.UtcNow;
                    return Ok;
                }
            case 49:
                {
                    // The reply is serialized before the list is cleared, so it still holds the
                    // gifts.
                    var reply = Json(new { data = me.gifts });
                    me.gifts.Clear();
                    return reply;
                }
        }
        // Reached by every code with no case above, and also returned for action 1 or 50 never,
        // since those return earlier.
        return "100 - unknown action";
    }

    /// <summary>
    /// Finds a player whose fbId, gcId or gpgsId equals a non-empty id in the request, taking the
    /// first match in enumeration order, or else creates one with the next id. Players who listed
    /// this Facebook id before it came in then get it added to their invitedJoined.
    /// </summary>
    string AskId(Dictionary<string, string> f)
    {
        // && binds tighter than ||, so each id is compared only when the request sends it
        // non-empty.
        var me = players.Values.FirstOrDefault(x => S(f, "fbId") != "" && x.fbId == S(f, "fbId") || S(f, "gcId") != "" && x.gcId == S(f, "gcId") || S(f, "gpgsId") != "" && x.gpgsId == S(f, "gpgsId"));
        if (me == null) players[nextId] = me = new Player { Id = nextId++ };
        SetIds(me, f);
        if (invitedBy.Remove(me.fbId, out var inviters))
            foreach (var id in inviters.Where(players.ContainsKey)) players[id].invitedJoined.Add(me.fbId);
        return Json(new { id = me.Id });
    }

    /// <summary>
    /// Only fields present in the request are changed, and a field sent empty clears the stored
    /// value.
    /// </summary>
    void SetIds(Player me, Dictionary<string, string> f)
    {
        if (f.ContainsKey("fbId")) me.fbId = f["fbId"];
        if (f.ContainsKey("gcId")) me.gcId = f["gcId"];
        if (f.ContainsKey("gpgsId")) me.gpgsId = f["gpgsId"];
        if (f.ContainsKey("charakter")) me.charakter = f["charakter"];
        if (f.ContainsKey("myLang")) me.lang = f["myLang"];
    }

    /// <summary>
    /// The offers file is read again on every call; the reply holds at most the first offer in file
    /// order whose numeric Id is above lastShowed, and a missing lastShowed reads as -1.
    /// </summary>
    string Offers(Dictionary<string, string> f)
    {
        string file = ContentFile("offers.json");
        var offers = file == null ? new List<Dictionary<string, object>>() : JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(File.ReadAllText(file));
        long last = L(f, "lastShowed");
        return Json(new { data = offers.Where(o => long.TryParse(o["Id"]?.ToString(), out var id) && id > last).Take(1) });
    }

    /// <summary>
    /// Splits on commas and semicolons and trims spaces and single quotes: "'a', b;;c" gives a, b
    /// and c.
    /// </summary>
    static IEnumerable<string> Ids(string list) => list.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim(' ', '\'')).Where(s => s.Length > 0);

    // The players whose social ids the request lists (fbId/fbIds, gcId/gcIds, gpgsId). A listed Facebook
    // friend who has no id yet is remembered: when he first comes in, he came through this player's invitation.
    IEnumerable<Player> Friends(Player me, Dictionary<string, string> f, bool withMe)
    {
        var fb = new HashSet<string>(Ids(S(f, "fbId")).Concat(Ids(S(f, "fbIds"))));
        // Only ids not belonging to any player are remembered; listing the same id again adds
        // nothing, since each entry is a set.
        foreach (var id in fb.Where(id => id != me.fbId && !players.Values.Any(x => x.fbId == id)))
            (invitedBy.TryGetValue(id, out var by) ? by : invitedBy[id] = new()).Add(me.Id);
        var sp = new HashSet<string>(Ids(S(f, "gcId")).Concat(Ids(S(f, "gcIds"))).Concat(Ids(S(f, "gpgsId"))));
        // The caller appears only when withMe is set, and anyone else is matched by Facebook id or
        // by either platform id.
        return players.Values.Where(x => x == me ? withMe : fb.Contains(x.fbId) || sp.Contains(x.gcId) || sp.Contains(x.gpgsId));
    }

    /// <summary>
    /// Every value is a string; canPoke is "True" unless the row is the viewer or the viewer poked
    /// this player within the last 24 hours, so a poke at 10:00 keeps it "False" until 10:00 the
    /// next day.
    /// </summary>
    Dictionary<string, object> MemberRow(Player x, Player viewer) => new()
    {
        ["Id"] = x.Id.ToString(), ["fbId"] = x.fbId, ["gcId"] = x.gcId, ["gpgsId"] = x.gpgsId, ["magic"] = x.magic, ["health"] = x.health,
        ["xp"] = x.xp, ["level"] = x.level, ["charakter"] = x.charakter, ["name"] = x.name, ["klan"] = x.clan.ToString(),
        ["canPoke"] = x != viewer && (!viewer.poked.TryGetValue(x.Id, out var t) || t.AddDays(1) < DateTime.UtcNow) ? "True" : "False",
    };

    /// <summary>
    /// Needs a stored score for the mine, which is why action 4 filters on ContainsKey first.
    /// </summary>
    Dictionary<string, object> ScoreRow(Player x, string mine) => new()
    {
        ["Id"] = x.Id.ToString(), ["fbId"] = x.fbId, ["gcId"] = x.gcId, ["gpgsId"] = x.gpgsId, ["name"] = x.name,
        ["score"] = x.scores[mine].score.ToString(), ["isHeroic"] = x.scores[mine].heroic.ToString(),
    };

    static Dictionary<string, object> ClanRow(Clan c) => new()
    {
        ["Id"] = c.Id.ToString(), ["memberCount"] = c.members.Count.ToString(), ["Xp"] = c.xp.ToString(),
        ["level"] = (1 + c.xp / levelXp).ToString(), ["Name"] = c.name, ["Message"] = c.message, ["founder"] = c.founder.ToString(),
    };

    /// <summary>
    /// Works on a copy, so the market entry keeps its seller, buyer and bool sold while the reply
    /// hides the first two and shows sold as "1" or "0".
    /// </summary>
    static Dictionary<string, object> MarketRow(Dictionary<string, object> m)
    {
        var row = m.Where(kv => kv.Key != "seller" && kv.Key != "buyer" && kv.Key != "sold").ToDictionary(kv => kv.Key, kv => kv.Value);
        row["sold"] = (bool)m["sold"] ? "1" : "0";
        return row;
    }

    // An item as EquipmentItemData.createFromJson reads it, from the form fields the game sends.
    static Dictionary<string, object> ItemFromForm(Dictionary<string, string> f, string baseKey, string qualityKey, Func<int, string> effect, Func<int, string> param)
    {
        // Effects are numbered from 1 and read until the first missing one: with effect1 and
        // effect2 sent but not effect3, the item gets two effects; a parameter field is optional.
        var item = new Dictionary<string, object> { ["baseItem"] = S(f, baseKey), ["quality"] = S(f, qualityKey) };
        for (int i = 1; f.ContainsKey(effect(i)); i++)
        {
            item["effect" + i + "Id"] = f[effect(i)];
            if (f.ContainsKey(param(i))) item["effect" + i + "Params"] = f[param(i)];
        }
        return item;
    }

    Dictionary<string, object> WithReset(Dictionary<string, object> reply, string key)
    {
        // The key is added only after at least one period has closed.
        if (lastReset > DateTime.MinValue) reply[key] = Date(lastReset);
        return reply;
    }

    string JoinReply(Clan c) => Json(WithReset(new Dictionary<string, object> { ["klanId"] = c.Id }, "lastReset"));

    /// <summary>
    /// For a player already in this clan only the invitation and the name change; otherwise they
    /// leave any clan that still exists and join this one.
    /// </summary>
    void Enter(Player me, Clan c, string myName)
    {
        if (me.clan != c.Id)
        {
            if (clans.ContainsKey(me.clan)) Leave(me);
            c.members.Add(me.Id);
            me.clan = c.Id;
        }
        c.invited.Remove(me.Id);
        if (myName.Length > 0) me.name = myName;
    }

    /// <summary>
    /// me.clan must be the id of an existing clan, because the lookup throws otherwise, so callers
    /// check clan first. The last member leaving deletes the clan, and a departing founder is
    /// replaced by the member who joined earliest.
    /// </summary>
    void Leave(Player me)
    {
        var c = clans[me.clan];
        c.members.Remove(me.Id);
        me.clan = -1;
        if (c.members.Count == 0) clans.Remove(c.Id);
        else if (c.founder == me.Id) c.founder = c.members[0];
    }

    /// <summary>
    /// Picks (seed + 3 * periodNum + 3 * i) % 10 for slots 0 to 2, which are always three different
    /// counters: clan 1 gets 1, 4 and 7 in period 0 and 4, 7 and 0 in period 1.
    /// </summary>
    int[] NewQuests(long seed) => Enumerable.Range(0, 3).Select(i => (int)((seed + periodNum * 3 + i * 3) % counterFields.Length)).ToArray();

    /// <summary>
    /// The target grows with the member count at the moment of asking; an empty clan counts as 1.
    /// </summary>
    long QuestLimit(Clan c, int i) => questLimits[c.quests[i]] * Math.Max(1, c.members.Count);

    List<Dictionary<string, object>> LdbRows()
    {
        // Every clan is ranked by this period's xp; OrderByDescending is stable, so ties keep
        // enumeration order.
        var list = clans.Values.OrderByDescending(c => c.week).ToList();
        return list.Select((c, i) => new Dictionary<string, object>
        {
            ["klan"] = c.Id.ToString(), ["xp"] = c.week.ToString(), ["Name"] = c.name, ["level"] = (1 + c.xp / levelXp).ToString(),
            ["members"] = c.members.Count.ToString(), ["order"] = (i + 1).ToString(), ["reward"] = LdbReward(i + 1).ToString(),
        }).ToList();
    }

    /// <summary>
    /// Places outside the table give the default 0.
    /// </summary>
    static long LdbReward(int place) => ldbTable.Where(t => place >= t.from && place <= t.to).Select(t => t.reward).FirstOrDefault();

    // Ends each finished period: the clan leaderboard and the clan quests are closed, their rewards
    // kept for each member until actions 22 and 32 hand them over, and new ones begin.
    void Rollover()
    {
        // A loop rather than a single check, so an idle server catches up on every period it
        // missed in turn; after 2.5 idle periods the next request closes two, the second with all
        // weeks at 0.
        while (DateTime.UtcNow >= periodStart.AddSeconds(period))
        {
            // periodStart moves on by exactly one period, not to now, so period ends stay on a
            // fixed grid from server start.
            lastReset = periodStart = periodStart.AddSeconds(period);
            periodNum++;
            // Snapshot taken before the weeks are reset, so action 22 shows the finished
            // standings.
            lastLdb = LdbRows();
            foreach (var row in lastLdb)
            {
                // Only places with a reward add a leaderboard reward to each member of that clan.
                long reward = long.Parse((string)row["reward"]);
                if (reward > 0)
                    foreach (var id in clans[long.Parse((string)row["klan"])].members)
                        players[id].ldbRewards.Add(new Dictionary<string, object> { ["position"] = long.Parse((string)row["order"]), ["reward"] = reward, ["gained"] = Date(lastReset) });
            }
            foreach (var c in clans.Values)
            {
                c.lastQuests = Enumerable.Range(0, 3).Select(i => new Dictionary<string, object>
                    { ["id"] = c.quests[i].ToString(), ["value"] = QuestLimit(c, i).ToString(), ["reward"] = questRewards[i].ToString(), ["giver"] = (long)(i + 1) }).ToList();
                // Completion is judged against the member count at the moment of rollover.
                c.lastValues = new Dictionary<string, object> { ["members"] = c.members.Count.ToString() };
                int done = 0;
                long crystals = 0;
                for (int i = 0; i < 3; i++)
                {
                    c.lastValues["value" + (i + 1)] = c.counters[c.quests[i]].ToString();
                    // A quest counts as done when its counter reaches the scaled target, adding
                    // that slot's crystals.
                    if (c.counters[c.quests[i]] >= QuestLimit(c, i)) { done++; crystals += questRewards[i]; }
                }
                foreach (var id in c.members)
                    players[id].questRewards.Add(new Dictionary<string, object> { ["completedQuests"] = done.ToString(), ["questRewards"] = (done * 100).ToString(), ["questRewardCrystals"] = crystals.ToString() });
                c.lastCrystals = crystals;
                c.week = 0;
                // A fresh array clears progress, and new quests are picked with the periodNum
                // already advanced.
                c.counters = new long[counterFields.Length];
                c.quests = NewQuests(c.Id);
            }
        }
    }
}

static class OnlineActionType
{
    // The code that MineGateDialog sends as OnlineFeatures.ActionType.REQ_4_UNLOCK.
    public const int REQ_4_UNLOCK = 28;
}
