// Stand-in for 2D Toolkit (tk2d): the older sprite that plays its own clips (see tk2dBaseSprite).
public class tk2dAnimatedSprite : tk2dSprite
{
}
