/*
 * Returns one of ten fixed surnames at random; Random.Range excludes its int upper bound, so the
 * index runs from 0 to 9.
 */
using UnityEngine;

class Utils {

    private static string[] surnames = new string[]{"Smith", "Johnson", "Walker", "Miller", "Turner", "Parker", "Cooper", "Hughes", "Foster", "Baker"};

    //-----------------------------------------
    public static string GenerateSurname() {
        return surnames[Random.Range(0, surnames.Length)];
    }
}
