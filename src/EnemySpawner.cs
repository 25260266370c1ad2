/*
 * Spawns enemies near the goat on a random tick interval while playing, and removes those whose
 * EnemyState reaches Dead. FixedUpdate counts down and spawns, and Update collects dead enemies
 * and destroys and unregisters them. Reset destroys every tracked enemy and stops spawning, so
 * Play has to be called again before spawning resumes. Pressing N also spawns one enemy.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    public string[] enemyIds;

    public int distanceFromGoat = 5;

    public int randomRangeMin = 1;
    public int randomRangeMax = 6;

    public int periodMin = 180;
    public int periodMax = 360;

    int spawnCountdown;

    bool playing;

    List<Enemy> enemiesAdded = new List<Enemy>();
    List<Enemy> enemiesToCleanup = new List<Enemy>();

    public void Reset()
    {
        for(int i = 0; i < enemiesAdded.Count; ++i)
        {
            Recycle(enemiesAdded[i]);
            GameController.singleton.characterManager.RemoveCharacter(enemiesAdded[i]);
        }

        enemiesAdded.Clear();
        enemiesToCleanup.Clear();

        // At zero, the first FixedUpdate after Play spawns at once.
        spawnCountdown = 0;
        playing = false;
    }

    public void Play()
    {
        playing = true;
    }

    void FixedUpdate()
    {
        if(playing)
        {
            spawnCountdown--;

            if(spawnCountdown <= 0)
            {
                // Integer Random.Range excludes the maximum, so with the defaults the next gap is
                // 180 to 359 ticks.
                spawnCountdown = UnityEngine.Random.Range(periodMin, periodMax);
                SpawnFromId(RandomEnemyId());
            }
        }
    }

    void Update()
    {
        // Dead enemies are gathered first and removed in a second pass, so enemiesAdded is not
        // changed while it is being looped over.
        for (int i = 0; i < enemiesAdded.Count; ++i)
        {
            if(enemiesAdded[i].currentEnemyState == Enemy.EnemyState.Dead)
            {
                enemiesToCleanup.Add(enemiesAdded[i]);
            }
        }

        for (int i = 0; i < enemiesToCleanup.Count; ++i)
        {
            enemiesAdded.Remove(enemiesToCleanup[i]);
            Recycle(enemiesToCleanup[i]);
            GameController.singleton.characterManager.RemoveCharacter(enemiesToCleanup[i]);
        }

        enemiesToCleanup.Clear();

        if (Input.GetKeyDown(KeyCode.N))
        {
            SpawnFromId(RandomEnemyId());
        }
    }

    string RandomEnemyId()
    {
        int value = UnityEngine.Random.Range(0, enemyIds.Length);
        return enemyIds[value];
    }

    Enemy SpawnFromId(string enemyId)
    {
        // The catalog builds the object, which is tracked here and registered with the character
        // manager.
        GameObject obj = TilesetCatalog.singleton.Instantiate(enemyId);
        Enemy enemy = obj.GetComponent<Enemy>();
        enemiesAdded.Add(enemy);

        GameController.singleton.characterManager.AddCharacter(enemy);
        enemy.transform.localPosition = Vector3.zero;

        int x = GameController.singleton.goat.worldX;
        int z = GameController.singleton.goat.worldZ;

        // A coin flip puts one axis exactly distanceFromGoat away and the other 1 to 5 away. For a
        // goat at (10, 20), this gives x = 15 and z = 20 plus 1 to 5, for example 23.
        if(UnityEngine.Random.Range(0, 2) == 0)
        {
            x += distanceFromGoat;
            z += UnityEngine.Random.Range(randomRangeMin, randomRangeMax);
        }
        else
        {
            x += UnityEngine.Random.Range(randomRangeMin, randomRangeMax);
            z += distanceFromGoat;
        }

        int y = GameController.singleton.level.GetAltitudeAt(x, z);

        // If the terrain altitude is below x + z - Chunk.height, y is raised to x + z.
        if (y < x + z - Chunk.height)
            y = x + z;

        enemy.GetComponent<Character>().MoveTo(x, y, z);

        return enemy;
    }

    void Recycle(Enemy enemy)
    {
        // destroy object
        Destroy(enemy.gameObject);
    }

    Enemy InstantiateFromPrefab(Enemy prefab)
    {
        return Instantiate(prefab) as Enemy;
    }
}
