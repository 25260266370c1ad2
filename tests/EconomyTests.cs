/*
 * Tests the economy event pipeline and its game config. AddEventToQueue stores events in the
 * LocalStorageFactory queue, and SendEventQueue posts them in batches to the RemoteServiceFactory
 * instance, which records each JSON body in receivedBatches. EconomyGameConfigData decides whether
 * events are queued and sent at all, and its getters turn raw server values into flags and
 * numbers, falling back to defaults. The config, queue and server are shared singletons, so Start
 * resets them and the tests compare against counts taken before acting.
 */
using System.Collections.Generic;
using Economy;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class EconomyTests {
    /// <summary>
    /// This list is never cleared between tests, which is why each test records its length first
    /// and only counts what was added.
    /// </summary>
    static List<string> batches {
        get { return RemoteServiceFactory.GetInstance().receivedBatches; }
    }

    /// <summary>A fresh engine, an empty event queue and the given game config.</summary>
    static void Start(Dictionary<string, object> config) {
        // Reading int.MaxValue events fetches the whole queue, so deleting that result empties it.
        // A null config gives every default.
        Host.Reset();
        LocalStorageFactory queue = LocalStorageFactory.GetInstance();
        queue.DeleteEventsFromQueue(queue.GetEventsByNumber(int.MaxValue));
        EconomyConfiguration.GetInstance().GameConfig = new EconomyGameConfigData(config, null);
    }

    /// <summary>
    /// Event i carries n = i, so the tests can check which events went into each batch and in what
    /// order.
    /// </summary>
    static void Queue(int count) {
        for (int i = 0; i < count; i++) {
            EconomyEventManager.GetInstance().AddEventToQueue(new TrackingEvent("event" + i, new Dictionary<string, object> { { "n", i } }));
        }
    }

    [Fact]
    public void QueuedEventsGoToTheServerTwentyATimeAndAreDroppedAfterTheAnswer() {
        Start(null);
        Queue(45);
        int before = batches.Count;
        for (int i = 0; i < 4; i++) {
            EconomyEventManager.GetInstance().SendEventQueue();
        }

        Assert.Equal(before + 3, batches.Count);
        int[] sizes = { 20, 20, 5 };
        for (int i = 0; i < 3; i++) {
            // Batch i starts with event 20*i, so the first events are event0, event20 and event40.
            // SimpleJSON's Value returns n as the text "0", "20" or "40".
            JSONNode events = JSON.Parse(batches[before + i])["events"];
            Assert.Equal(sizes[i], events.Count);
            Assert.Equal("event" + (20 * i), events[0]["name"].Value);
            Assert.Equal((20 * i).ToString(), events[0]["data"]["n"].Value);
        }
        // Events leave the queue only after the server has answered, so once every batch has gone
        // the queue is empty.
        Assert.Empty(LocalStorageFactory.GetInstance().GetEventsByNumber(int.MaxValue));
    }

    /// <summary>In a play test or with a negative send interval nothing is queued and a queue already there stays unsent.</summary>
    [Theory]
    [InlineData("play_test_game", "true")]
    [InlineData("event_send_interval", "-1")]
    public void NothingIsQueuedOrSentInAPlayTestOrWithANegativeInterval(string key, string value) {
        Start(null);
        Queue(3);
        // The config changes after 3 events are already queued. The 2 events added next are not
        // kept, so the count stays 3, and the send posts no batch.
        EconomyConfiguration.GetInstance().GameConfig = new EconomyGameConfigData(new Dictionary<string, object> { { key, value } }, null);
        int before = batches.Count;
        try {
            Queue(2);
            EconomyEventManager.GetInstance().SendEventQueue();
            Assert.Equal(before, batches.Count);
            Assert.Equal(3, LocalStorageFactory.GetInstance().GetEventsByNumber(int.MaxValue).Count);
        } finally {
            EconomyConfiguration.GetInstance().GameConfig = new EconomyGameConfigData(null, null);
        }
    }

    [Fact]
    public void GameConfigReadsItsDefaultsWhenKeysAreMissing() {
        // With no raw values at all, every flag is false and every number takes its default.
        EconomyGameConfigData config = new EconomyGameConfigData(null, null);
        Assert.False(config.SuppressVirtualTransactions() || config.SkipChecksums() || config.AllowNegativeBalances()
            || config.AllowNegativeGoods() || config.BatchVirtualTransactions() || config.DuplicateCreateIap()
            || config.DuplicateHandleIap() || config.SkipLocalStorageChecksums() || config.RetryRealMoneyPurchases()
            || config.IsInPlayTest());
        // The default batch size of 20 is what gives the 20, 20, 5 split in the batching test,
        // which also runs with a null config.
        Assert.Equal(20, config.VirtualTransactionsMaxBatchSize());
        Assert.Equal(60000, config.TransactionSenderInterval());
        Assert.Equal(60000, config.EventSenderInterval());
        Assert.Equal(5, config.VirtualTransactionsQueueSendTrigger());
        Assert.Equal(3, config.TrackLogCountMaxBatchSize());
        Assert.Equal(5000, config.TrackLogCountSenderInterval());
    }

    /// <summary>Flags hold only for the exact text "true"; numbers come as text or any boxed number, a fraction cut off, anything else the default.</summary>
    [Fact]
    public void GameConfigOverridesItsDefaultsFromTheServersValues() {
        // Traced results: "true" sets its flag, but "True", "1" and the boolean true do not. The
        // retry_handle_iap key drives RetryRealMoneyPurchases. "42" gives 42, 90000L gives 90000
        // and 7.9 is cut to 7. "abc" and null fall back to the defaults of 5 and 3.
        Dictionary<string, object> raw = new Dictionary<string, object> {
            { "suppress_virtual_transactions", "true" }, { "skip_checksums", "True" }, { "allow_negative_balances", "1" },
            { "allow_negative_goods", true }, { "retry_handle_iap", "true" },
            { "virtual_transactions_max_batch_size", "42" }, { "transaction_sender_interval", 90000L },
            { "event_send_interval", 7.9 }, { "virtual_transactions_queue_send_trigger", "abc" },
            { "track_log_count_max_batch_size", null },
        };
        EconomyGameConfigData config = new EconomyGameConfigData(raw, null);

        Assert.True(config.SuppressVirtualTransactions());
        Assert.False(config.SkipChecksums());
        Assert.False(config.AllowNegativeBalances());
        Assert.False(config.AllowNegativeGoods());
        Assert.True(config.RetryRealMoneyPurchases());
        Assert.Equal(42, config.VirtualTransactionsMaxBatchSize());
        Assert.Equal(90000, config.TransactionSenderInterval());
        Assert.Equal(7, config.EventSenderInterval());
        Assert.Equal(5, config.VirtualTransactionsQueueSendTrigger());
        Assert.Equal(3, config.TrackLogCountMaxBatchSize());
    }
}
