/*
 * Named code generator run against a BGCodeGeneratorIContext; BGRepoWindowCodeGen creates and
 * calls implementations.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGCodeGeneratorI
    {
        string Name { get; }
        void Generate(BGCodeGeneratorIContext context);
    }
}
