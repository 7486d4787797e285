/*
 * Adds the parameterless constructor to the partial Settings class, which also builds the shared
 * Default instance.
 */
namespace Aurora.FlowDocumentEditor.Properties {
    
    
    internal sealed partial class Settings {
        
        public Settings() {
        }
    }
}
