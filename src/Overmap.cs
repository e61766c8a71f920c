using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The campaign's world: the map's regions with their castles and nodes, and the roamers, convoys
/// and heroes on it. It lives in static fields across scene changes; a new campaign builds it
/// (SpawnInitialHeroes) and a loaded one restores it (Load).
/// </summary>
public static class Overmap {

    public enum Map {
        Large,
    }

    /// <summary>
    /// A part of the map held by whoever holds its castle. Its roamers keep to its roamer areas.
    /// </summary>
    public class Region {
        public OvermapNode castle;
        public List<OvermapNode> nodeList = new List<OvermapNode>();
        public List<Vector2> roamerAreas = new List<Vector2>();

        public OvermapNode GetCastle() {
            return castle;
        }

        public bool IsEnemy() {
            return castle.IsEnemy();
        }
    }

    public static Map map;
    public static List<Region> regionList;
    public static List<Overmap_Roamer> roamerList = new List<Overmap_Roamer>();
    public static List<Overmap_Convoy> convoyList = new List<Overmap_Convoy>();
    public static List<Overmap_Hero> heroList = new List<Overmap_Hero>();
    /// <summary>
    /// A node fought outside the regions, such as the tutorial's; cleared when its battle is over.
    /// </summary>
    public static OvermapNode temporaryNode;

    /// <summary>
    /// The Large map, one row a region, in regionList order (the story flow names regions by these
    /// positions; 18 is the main castle): castle x, y and level, its node (0 village, 1 outpost) at
    /// x, y, and the roamers the castle sends out. The region's roamer area is around its castle.
    /// </summary>
    private static readonly int[][] largeMap = {
        new int[] { 830, 140, 1, 0, 740, 90, 4 },
        new int[] { 760, 240, 2, 1, 690, 230, 0 },
        new int[] { 860, 300, 2, 0, 900, 260, 0 },
        new int[] { 690, 330, 2, 0, 660, 290, 0 },
        new int[] { 980, 200, 3, 1, 1040, 170, 0 },
        new int[] { 560, 230, 3, 0, 520, 190, 0 },
        new int[] { 1100, 300, 3, 0, 1150, 260, 0 },
        new int[] { 450, 330, 3, 1, 400, 300, 0 },
        new int[] { 780, 420, 4, 0, 740, 400, 0 },
        new int[] { 960, 420, 4, 1, 1010, 400, 0 },
        new int[] { 600, 450, 4, 0, 560, 420, 0 },
        new int[] { 1150, 450, 4, 0, 1200, 420, 0 },
        new int[] { 320, 450, 5, 1, 270, 420, 0 },
        new int[] { 880, 530, 5, 0, 930, 510, 0 },
        new int[] { 700, 560, 5, 1, 660, 530, 0 },
        new int[] { 1050, 560, 5, 0, 1100, 540, 0 },
        new int[] { 480, 560, 5, 0, 440, 530, 0 },
        new int[] { 250, 600, 6, 1, 210, 570, 0 },
        new int[] { 820, 760, 8, 0, 760, 730, 0 },
        new int[] { 1200, 620, 6, 0, 1250, 600, 0 },
        new int[] { 600, 660, 6, 1, 560, 640, 0 },
        new int[] { 980, 660, 6, 0, 1030, 640, 0 },
        new int[] { 380, 700, 6, 0, 340, 680, 0 },
        new int[] { 1100, 740, 7, 1, 1150, 720, 0 },
        new int[] { 680, 820, 7, 0, 640, 800, 0 },
        new int[] { 440, 840, 7, 0, 400, 810, 0 },
        new int[] { 960, 820, 7, 1, 1000, 800, 0 },
        new int[] { 260, 800, 7, 0, 220, 780, 0 },
        new int[] { 1260, 760, 7, 0, 1290, 730, 0 },
        new int[] { 560, 920, 8, 1, 520, 900, 0 },
        new int[] { 820, 920, 8, 0, 780, 900, 0 },
        new int[] { 1050, 920, 8, 0, 1090, 900, 0 },
        new int[] { 1200, 900, 8, 1, 1240, 880, 0 },
    };

    /// <summary>
    /// Starts the overmap of a new campaign: the map's regions, all held by the enemy, the roamers
    /// their castles send out, its convoy and the two enemy heroes guarding the main castle.
    /// </summary>
    public static void SpawnInitialHeroes(Map map) {
        Build(map);
        for (int i = 0; i < regionList.Count; i++) {
            for (int j = 0; j < largeMap[i][6]; j++) {
                regionList[i].castle.SpawnRoamer(regionList[i].castle.position, regionList[i].roamerAreas, largeMap[i][2] * 20);
            }
        }
        convoyList.Add(new Overmap_Convoy(new Vector2(680, 480), 60));
        heroList.Add(new Overmap_Hero(new Vector2(800, 740), true, 150, regionList[18], 5));
        heroList.Add(new Overmap_Hero(new Vector2(840, 740), true, 150, regionList[18], 5));
    }

    private static void Build(Map map) {
        Overmap.map = map;
        regionList = new List<Region>();
        roamerList = new List<Overmap_Roamer>();
        convoyList = new List<Overmap_Convoy>();
        heroList = new List<Overmap_Hero>();
        foreach (int[] row in largeMap) {
            Region region = new Region();
            region.castle = CreateNode(OvermapNode.Type.Castle, row[0], row[1], row[2]);
            region.nodeList.Add(CreateNode(row[3] == 0 ? OvermapNode.Type.Village : OvermapNode.Type.Outpost, row[4], row[5], Mathf.Max(1, row[2] - 1)));
            region.roamerAreas.Add(region.castle.position);
            regionList.Add(region);
        }
        OvermapControls.cursorPosition = regionList[0].castle.position;
    }

    private static OvermapNode CreateNode(OvermapNode.Type type, int x, int y, int level) {
        OvermapNode node = new OvermapNode();
        node.type = type;
        node.position = new Vector2(x, y);
        node.SetupNodeMap(type == OvermapNode.Type.Castle ? OvermapNode.NodeMap.Castle : OvermapNode.NodeMap.Village);
        node.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(node, true, level);
        node.armySoldierAmountMax = node.GetArmy().soldierAmount;
        node.armySoldierAmountMaxBase = node.armySoldierAmountMax;
        return node;
    }

    /// <summary>
    /// Every castle and node, region by region, each castle before its nodes.
    /// </summary>
    public static List<OvermapNode> GetNodeList() {
        List<OvermapNode> nodeList = new List<OvermapNode>();
        foreach (Region region in regionList) {
            nodeList.Add(region.castle);
            nodeList.AddRange(region.nodeList);
        }
        return nodeList;
    }

    public static int GetFriendlyHeroAmount() {
        int amount = 0;
        foreach (Overmap_Hero hero in heroList) {
            if (!hero.IsEnemy()) amount++;
        }
        return amount;
    }

    /// <summary>
    /// Enemy armies are doubled while GameState's mid-game boost is on and halved back once it is
    /// over. Gives whether the army is boosted now.
    /// </summary>
    public static bool TestBoost(Army army, bool isEnemy, bool boosted) {
        bool boost = isEnemy && GameState.IsEnemyMidGameMassiveBoostActive();
        if (boost && !boosted) army.soldierAmount *= 2;
        if (!boost && boosted) army.soldierAmount /= 2;
        return boost;
    }

    /// <summary>
    /// The map, who holds each castle and node with its soldiers, and the roamers, convoys and
    /// heroes, in list order (PlayerInfo saves its hero as a position in heroList).
    /// </summary>
    public static string Save() {
        List<OvermapNode> nodeList = GetNodeList();
        string[] save = new string[] {
            map + "",
            MyUtils.Save_List(nodeList, node => (node.IsEnemy() ? "1" : "0") + "," + node.GetArmy().soldierAmount, "#NODE#"),
            MyUtils.Save_List(roamerList, roamer => string.Join(",", new string[] {
                nodeList.IndexOf(roamer.castle) + "",
                regionList.FindIndex(region => region.roamerAreas == roamer.roamerAreas) + "",
                SavePosition(roamer.position),
                SavePosition(roamer.roamPosition),
                roamer.GetArmy().soldierAmount + "",
                roamer.boosted ? "1" : "0",
                roamer.isEnemy ? "1" : "0" }), "#ROAMER#"),
            MyUtils.Save_List(convoyList, convoy => string.Join(",", new string[] {
                SavePosition(convoy.position),
                convoy.GetArmy().soldierAmount + "",
                convoy.boosted ? "1" : "0" }), "#CONVOY#"),
            MyUtils.Save_List(heroList, hero => string.Join(",", new string[] {
                SavePosition(hero.position),
                hero.IsEnemy() ? "1" : "0",
                hero.GetArmy().soldierAmount + "",
                regionList.IndexOf(hero.homeRegion) + "",
                hero.heroInfo.level + "",
                hero.boosted ? "1" : "0",
                hero.heroInfo.experience + "",
                hero.heroInfo.name,
                hero.heroInfo.skeleton.Save() }), "#HERO#"),
        };
        return string.Join("#OVERMAP#", save);
    }

    /// <summary>
    /// Rebuilds the map and puts back what Save wrote.
    /// </summary>
    public static void Load(string save) {
        string[] arr = MyUtils.SplitString(save, "#OVERMAP#");
        Build(MyUtils.GetEnumFromString<Map>(arr[0]));
        List<OvermapNode> nodeList = GetNodeList();
        List<string> nodeSaveList = MyUtils.Load_List(arr[1], s => s, "#NODE#");
        for (int i = 0; i < nodeList.Count; i++) {
            string[] n = nodeSaveList[i].Split(',');
            nodeList[i].overmapNodeArmyHolder.isEnemy = n[0] == "1";
            nodeList[i].GetArmy().soldierAmount = int.Parse(n[1]);
        }
        foreach (string s in MyUtils.Load_List(arr[2], s => s, "#ROAMER#")) {
            string[] r = s.Split(',');
            Overmap_Roamer roamer = nodeList[int.Parse(r[0])].SpawnRoamer(LoadPosition(r, 2), regionList[int.Parse(r[1])].roamerAreas, int.Parse(r[6]));
            roamer.SetRoamPosition(LoadPosition(r, 4));
            roamer.boosted = r[7] == "1";
            roamer.isEnemy = r[8] == "1";
        }
        foreach (string s in MyUtils.Load_List(arr[3], s => s, "#CONVOY#")) {
            string[] c = s.Split(',');
            Overmap_Convoy convoy = new Overmap_Convoy(LoadPosition(c, 0), int.Parse(c[2]));
            convoy.boosted = c[3] == "1";
            convoyList.Add(convoy);
        }
        foreach (string s in MyUtils.Load_List(arr[4], s => s, "#HERO#")) {
            string[] h = s.Split(',');
            Overmap_Hero hero = new Overmap_Hero(LoadPosition(h, 0), h[2] == "1", int.Parse(h[3]), regionList[int.Parse(h[4])], int.Parse(h[5]));
            hero.boosted = h[6] == "1";
            hero.heroInfo.experience = int.Parse(h[7]);
            hero.heroInfo.name = h[8];
            hero.heroInfo.skeleton = GameState.Skeleton.LoadSkeleton(h[9]);
            heroList.Add(hero);
        }
    }

    private static string SavePosition(Vector2 position) {
        return MyUtils.Save_Float(position.x, 100f) + "," + MyUtils.Save_Float(position.y, 100f);
    }

    private static Vector2 LoadPosition(string[] arr, int index) {
        return new Vector2(MyUtils.Load_Float(arr[index], 100f), MyUtils.Load_Float(arr[index + 1], 100f));
    }

}
