using System;
using System.Collections.Generic;

// Calls the analytics SDK as a game would: start, ids, one event, one monetize event.
var analytics = new dorrania.Analytics("demo", "demo.sku");
Console.WriteLine("user id: " + analytics.UserId());
Console.WriteLine("session id: " + analytics.SessionId());
analytics.LogEvent(new Dictionary<string, object> { { "level", 3 }, { "mode", "classic" }, { "won", true } });
analytics.LogMonetizeEvent(new Dictionary<string, object> { { "item", "coins_pack" } }, 499);
