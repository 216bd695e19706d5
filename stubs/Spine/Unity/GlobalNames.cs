// Stand-in for the Spine runtime for Unity (Spine.Unity): the game's files name its components
// both as Spine.Unity types and, like the runtime's older releases, without a namespace; these
// let both forms name the same types.
global using SkeletonAnimation = Spine.Unity.SkeletonAnimation;
global using SkeletonRenderer = Spine.Unity.SkeletonRenderer;
global using SpineAnimation = Spine.Unity.SpineAnimation;
