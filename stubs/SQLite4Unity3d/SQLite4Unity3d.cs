// Stand-in for the SQLite4Unity3d plug-in's namespace. Its API comes from the sqlite-net-pcl package
// (namespace SQLite, brought in by Game.csproj), so the scripts keep `using SQLite4Unity3d;`.
namespace SQLite4Unity3d { }
