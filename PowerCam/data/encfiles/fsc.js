// Cursor display for the web player: the player reads fsc.show to decide whether the
// recorded cursor is drawn over the video.
var fsc = { show: true };
