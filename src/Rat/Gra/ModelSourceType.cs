/*
 * Selects whether a model is built from an MQO file path or from sprite parameters.
 */
namespace Rat.Gra {
    public enum ModelSourceType{
        MqoFilePath=0,
        SpriteParam=1
    }
}
