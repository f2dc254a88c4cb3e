/*
 * Registers LiteDB mappings on BsonMapper.Global for System.Version and ComparablePath.
 * RegisterBsonMapper has to run before LiteDB maps these types with the global mapper.
 */
using LiteDB;
using IxveNor.Setup.Share.Models.Setup;

namespace IxveNor.Setup.Share.Serializing
{
    public static class Bson
    {
        public static void RegisterBsonMapper()
        {
            // Components are clamped to at least 0 because Version reports an unset Build and
            // Revision as -1, which the four-argument constructor would reject. So 1.2 is stored
            // and read back as 1.2.0.0.
            BsonMapper.Global.RegisterType<System.Version>(
                version => new BsonDocument
                {
                    { "Major", PositiveInt32(version.Major) },
                    { "Minor", PositiveInt32(version.Minor) },
                    { "Build", PositiveInt32(version.Build) },
                    { "Revision", PositiveInt32(version.Revision) }
                },
                version =>
                {
                    if (version.IsDocument)
                    {
                        var document = version.AsDocument;
                        return new System.Version(
                            PositiveInt32(document, "Major"),
                            PositiveInt32(document, "Minor"),
                            PositiveInt32(document, "Build"),
                            PositiveInt32(document, "Revision"));
                    }

                    // Non-document values are parsed as version text, e.g. "1.2.3".
                    return System.Version.Parse(version.AsString);
                });

            // A path is stored as its normalized text. Reading accepts that string, or a document
            // with a NormalizedPath field, and normalizes it again, so the flag for extensionless
            // files is not kept.
            BsonMapper.Global.RegisterType<ComparablePath>(
                comparablePath => ((BsonValue)comparablePath.NormalizedPath),
                bson =>
                     !bson.IsDocument
                         ? new ComparablePath(bson.AsString)
                         : new ComparablePath(bson.AsDocument["NormalizedPath"].AsString));
        }

        private static BsonValue PositiveInt32(int value)
        {
            return new BsonValue(System.Math.Max(0, value));
        }

        private static int PositiveInt32(BsonDocument document, string propertyName)
        {
            return System.Math.Max(0, document[propertyName].AsInt32);
        }
    }
}
