/*
 * Wraps the raw game config dictionary and its signature, and exposes typed settings read from
 * that dictionary. Each flag passes "false" as the fallback and is true only when the value is the
 * exact string "true". Each numeric setting falls back to a DefaultRuntimeValues field.
 * ToDictionary nests the raw data and the signature under their own keys for storage or transfer.
 */
using System.Collections.Generic;

namespace Economy 
{
	public class EconomyGameConfigData
	{
		private string gameConfigSignature;
		private Dictionary<string, object> rawData;
		
		public EconomyGameConfigData(Dictionary<string,object> rawData,string gameConfigSignature)
		{
			// Replacing null with an empty dictionary means every getter runs against a real map
			// and returns its fallback.
			if(rawData == null)
			{
				rawData = new Dictionary<string,object>();
			}
			
			this.rawData = rawData;
			this.gameConfigSignature = gameConfigSignature;
		}
		
		
		public string GameConfigSignature
		{
			get { return gameConfigSignature; } 
			private set { gameConfigSignature = value; }
		}
		
		public Dictionary<string,object> RawData
		{
			get { return rawData; } 
			private set { rawData = value; }
		}
		
		public bool SuppressVirtualTransactions()
		{
			// string.Equals is ordinal and case-sensitive, so a stored "True" or "TRUE" gives
			// false.
			return string.Equals(DictionaryUtils.OptString(rawData, JsonFields.SUPPRESS_VIRTUAL_TRANSACTIONS,"false"),"true");
		}
		
		public bool SkipChecksums()
		{
			return string.Equals(DictionaryUtils.OptString(rawData, JsonFields.SKIP_CHECKSUMS,"false"),"true");
		}
		
		public bool AllowNegativeBalances()
		{
			return string.Equals(DictionaryUtils.OptString(rawData, JsonFields.ALLOW_NEGATIVE_BALANCES,"false"),"true");
		}
		
		public bool AllowNegativeGoods()
		{
			return string.Equals(DictionaryUtils.OptString(rawData, JsonFields.ALLOW_NEGATIVE_GOODS,"false"),"true");
		}
		
		public bool BatchVirtualTransactions()
		{
			return string.Equals(DictionaryUtils.OptString(rawData, JsonFields.BATCH_VIRTUAL_TRANSACTIONS,"false"), "true");
		}
		
		public int VirtualTransactionsMaxBatchSize()
		{
			// With an empty config this returns 20, taken from TRANSACTION_MAX_BATCH_SIZE.
			return DictionaryUtils.OptInt(rawData, JsonFields.VIRTUAL_TRANSACTIONS_MAX_BATCH_SIZE,DefaultRuntimeValues.TRANSACTION_MAX_BATCH_SIZE);
		}
		
		public long TransactionSenderInterval()
		{
			return DictionaryUtils.OptLong(rawData, JsonFields.TRANSACTION_SENDER_INTERVAL,DefaultRuntimeValues.PERIODIC_TRANSACTION_SENDER_INTERVAL);
		}
		
		public long EventSenderInterval()
		{
			// EconomyEventManager disables tracking when this is negative. If the key is absent,
			// the result is 60000.
			return DictionaryUtils.OptLong(rawData,JsonFields.EVENT_SEND_INTERVAL,DefaultRuntimeValues.PERIODIC_EVENT_SENDER_INTERVAL);
		}
		
		public int VirtualTransactionsQueueSendTrigger()
		{
			return DictionaryUtils.OptInt(rawData, JsonFields.VIRTUAL_TRANSACTIONS_QUEUE_SEND_TRIGGER,DefaultRuntimeValues.TRANSACTION_QUEUE_SEND_TRIGGER);
		}
		
		public bool DuplicateCreateIap()
		{
			return string.Equals(DictionaryUtils.OptString(rawData, JsonFields.DUPLICATE_CREATE_IAP,"false"), "true");
		}
		
		public bool DuplicateHandleIap()
		{
			return string.Equals(DictionaryUtils.OptString(rawData, JsonFields.DUPLICATE_HANDLE_IAP,"false"), "true");
		}
		
		public bool SkipLocalStorageChecksums()
		{
			return string.Equals(DictionaryUtils.OptString(rawData, JsonFields.SKIP_LOCAL_STORAGE_CHECKSUMS,"false"), "true");
		}
		
		public bool RetryRealMoneyPurchases()
		{
			return string.Equals(DictionaryUtils.OptString(rawData,JsonFields.RETRY_HANDLE_IAP,"false"),"true");
		}	
		
		public int TrackLogCountMaxBatchSize()
		{
			// If the key is absent, the batch size is 3 and the interval below is 5000 ms.
			return DictionaryUtils.OptInt(rawData, JsonFields.TRACK_LOG_COUNT_MAX_BATCH_SIZE,DefaultRuntimeValues.TRACK_MAX_BATCH_SIZE);
		}
		
		public long TrackLogCountSenderInterval()
		{
			return DictionaryUtils.OptLong(rawData, JsonFields.TRACK_LOG_COUNT_SENDER_INTERVAL,DefaultRuntimeValues.TRACK_SENDER_INTERVAL);
		}
		
		public bool IsInPlayTest()
		{
			return string.Equals(DictionaryUtils.OptString(rawData, JsonFields.PLAY_TEST_GAME,"false"),"true");
		}
		
		public Dictionary<string,object> ToDictionary()
		{
			Dictionary<string,object> ret = new Dictionary<string,object>();
			// This stores the same dictionary reference and not a copy, so changes made through
			// the result also change this object's settings.
			ret[JsonFields.GAME_CONFIG] = rawData; 
			ret[JsonFields.GAME_CONFIG_SIGNATURE] = gameConfigSignature; 
			return ret;
		}
	}
}
