/*
 * Picks count items from a weighted list by giving each a random score that grows with its weight
 * and keeping the highest scores, using a generator seeded from cryptographic random bytes.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

public class RandomHelper
{
    public static List<T> GetRandomList<T>(List<T> list, int count) where T : RandomObject
    {
        // Null input, a non-positive count, or a count at or above the list size returns the same
        // list object, unsampled.
        if (list == null || list.Count <= count || count <= 0)
        {
            return list;
        }

        int total = 0;


        for (int i = 0; i < list.Count; i++)
        {
            total += (list[i].Weight + 1);
        }


        Random ran = new Random(GetRandomSeed());

        List<KeyValuePair<int, int>> probabilityList = new List<KeyValuePair<int, int>>();

        for (int i = 0; i < list.Count; i++)
        {
            // For weights 0 and 9, total is 11, so the scores fall in 1..11 and 10..20.
            int value = list[i].Weight + 1 + ran.Next(0, total);
            probabilityList.Add(new KeyValuePair<int, int>(i, value));
        }

        probabilityList.Sort(delegate (KeyValuePair<int, int> kvp1, KeyValuePair<int, int> kvp2) { return kvp2.Value - kvp1.Value; });

        List<T> re = new List<T>();
        for (int i = 0; i < count; i++)
        {
            re.Add(list[probabilityList[i].Key]);
        }

        return re;
    }

    private static int GetRandomSeed()
    {
        byte[] bytes = new byte[4];
        using System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
        rng.GetBytes(bytes);
        return BitConverter.ToInt32(bytes, 0);
    }
}

public class RandomObject
{
    public int Weight { get; set; }
}
