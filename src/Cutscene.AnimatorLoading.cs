using System.Collections.Generic;

public partial class Cutscene {
    /// <summary>
    /// The animator for a sprite display's frames, named by its path; its images are queued for
    /// loading at once when asked.
    /// </summary>
    private static GameImageAnimator LoadAnimator(string AnimatorPath, List<GameImage> Images, bool PreloadImages) {
        GameImageAnimator animator = new GameImageAnimator(AnimatorPath, Images);
        if (PreloadImages)
            animator.PreloadAllImages();
        return animator;
    }
}
