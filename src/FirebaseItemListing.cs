/*
 * Queries the /UserSongs and /SongKeywords trees and hands song lists, sorted by descending
 * likeCount, to callbacks that run when the database tasks finish. Text search reads each word's
 * keyword index and merges song keys and scores under a lock. Once every word has answered, it
 * passes them to RawKeysToItems, which fetches each song record concurrently and calls back after
 * the last reply. Key search goes straight to RawKeysToItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Firebase.Database;
public class FirebaseItemListing
{
    /// <summary>
    /// Caps each index query and the number of songs fetched. Because it is a public static field,
    /// changing it affects every later call.
    /// </summary>
    public static int maxList = 20;
    public static void GetTop20(Action<List<FirebaseItem>> onCompleted)
    {
        List<FirebaseItem> items = new List<FirebaseItem>();
        // LimitToLast on a likeCount ordering returns the maxList highest-liked songs in ascending
        // order, which is why the list is re-sorted in descending order below.
        FirebaseSDK.instance.db.Child("/UserSongs").OrderByChild("likeCount").LimitToLast(maxList).GetValueAsync().ContinueWith(task =>
        {
            // On a fault or cancellation the callback still runs, with an empty list.
            if (task != null && !task.IsFaulted && !task.IsCanceled && task.IsCompleted)
            {
                if (task.Result != null && task.Result.ChildrenCount > 0)
                {
                    foreach (DataSnapshot child in task.Result.Children)
                    {
                        items.Add(new FirebaseItem(child));
                    }
                }              
            }
            items.Sort((x, y) => y.likeCount.CompareTo(x.likeCount));
            onCompleted(items);
        });
    }

    public static void SearchByText(string text, Action<List<FirebaseItem>> onCompleted)
    {
        string[] words = Util.SplitWords(text);
        Dictionary<string, int> keys = new Dictionary<string, int>();
        int completedCount = 0;
        // With no words the loop starts no queries, so the empty result is reported here and
        // nothing else calls back.
        if (words.Length == 0)
            onCompleted(new List<FirebaseItem>());
        foreach (string word in words)
        {
            // Each word's index maps song keys to the share-plus-like score written by
            // FirebaseItem.SaveNew. Only the maxList highest scores are returned.
            FirebaseSDK.instance.db.Child("/SongKeywords/" + word).OrderByValue().LimitToLast(maxList).GetValueAsync().ContinueWith(task =>
            {                
                // Replies may arrive on several threads at once.
                lock (keys)
                {
                    if (task != null && !task.IsFaulted && !task.IsCanceled && task.IsCompleted)
                    {
                        if (task.Result != null && task.Result.ChildrenCount > 0)
                        {
                            foreach (DataSnapshot child in task.Result.Children)
                            {
                                int score = 0;
                                int.TryParse(child.Value.ToString(), out score);
                                // A song matched by several words keeps its first score, scaled by
                                // 1.5 for each further match and truncated to an int. For example,
                                // 10 becomes 15 and then 22.
                                if (keys.ContainsKey(child.Key))
                                {
                                    keys[child.Key] = (int)(keys[child.Key] * 1.5f);
                                }
                                else
                                {
                                    keys.Add(child.Key, score);
                                }
                            }
                        }
                    }
                    // This is counted even for failed queries, so the last reply, whichever word
                    // it belongs to, triggers the merge.
                    completedCount += 1;
                    if (completedCount == words.Length)
                    {                    
                        if (keys.Count > 0)
                        {
                            RawKeysToItems(keys, result => 
                            {
                                result.Sort((x, y) => y.likeCount.CompareTo(x.likeCount));
                                onCompleted(result);
                            });
                        }
                        else
                        {
                            onCompleted(new List<FirebaseItem>());
                        }
                    }
                }
            });
        }
    }
    /// <summary>
    /// Every key starts at score 0, so with more than maxList keys the stable OrderBy keeps
    /// dictionary enumeration order and the cut drops the first ones. A duplicate key makes Add
    /// throw.
    /// </summary>
    public static void SearchByKeys(List<string> keys, Action<List<FirebaseItem>> onCompleted)
    {
        Dictionary<string, int> keyDict = new Dictionary<string, int>();
        for (int i = 0; i < keys.Count; i++)
        {
            keyDict.Add(keys[i],0);
        }
        RawKeysToItems(keyDict, result =>
        {
            result.Sort((x, y) => y.likeCount.CompareTo(x.likeCount));
            onCompleted(result);
        });
    }
    static void RawKeysToItems(Dictionary<string, int> keyDict, Action<List<FirebaseItem>> onCompleted)
    {
        List<FirebaseItem> items = new List<FirebaseItem>();
        // The maxList highest-scored songs are requested, in ascending score order.
        var ordered = keyDict.OrderBy(x => x.Value).Skip(keyDict.Count - maxList);
        int itemDone = 0;
        // An empty dictionary starts no fetches, so the empty list is returned here. With fewer
        // than maxList keys, Skip gets a negative count and skips nothing: with 5 keys it skips
        // -15 and keeps all 5.
        if (keyDict.Count == 0)
            onCompleted(items);
        foreach (var key in ordered)
        {
            FirebaseSDK.instance.db.Child("/UserSongs/" + key.Key).GetValueAsync().ContinueWith(task => {
                lock (items)
                {
                    if (task != null && !task.IsFaulted && !task.IsCanceled)
                    {
                        if (task.IsCompleted && task.Result != null && task.Result.Exists)
                        {
                            items.Add(new FirebaseItem(task.Result));
                        }
                    }
                    itemDone += 1;
                    // ordered is lazy, so Count() re-runs the ordering and yields
                    // min(keyDict.Count, maxList), the number of fetches started. Missing or
                    // failed songs are counted too. The items reach the callback in arrival order,
                    // and callers sort them.
                    if (itemDone == Math.Min(ordered.Count(), maxList))
                    {
                        onCompleted(items);
                    }
                }
            });
        }
    }
}
