using System.Collections.Generic;
using System.Linq;

public static class ListExtension
{
    /// <summary>
    /// That many distinct elements in random order, or all of them when the list holds fewer.
    /// </summary>
    public static List<T> GetRandomElements<T>(this List<T> list, int count)
    {
        var r = new System.Random();
        return list.OrderBy(element => r.Next()).Take(count).ToList();
    }
}
