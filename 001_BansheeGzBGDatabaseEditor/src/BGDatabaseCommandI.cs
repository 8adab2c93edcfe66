/*
 * Database command contract: Init with a repo, line and tokens, AddParameters per line, Execute,
 * and Create for new instances.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGDatabaseCommandI
    {
        string[] Identifiers { get; }
        string Name { get; }
        int Stages { get; }

        void Execute();
        void Init(BGRepo repo, int line, string[] tokens);
        void AddParameters(int line, string tokens);
        BGDatabaseCommandI Create();
    }

   
}
