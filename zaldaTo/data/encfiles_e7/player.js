// Runtime of a DalvoTro7 package: plays the package's media.fs (here an MP4 stream) in the
// page's video element and shows its first thumbnail until it starts.
function fsPlayerInit(id)
{
    var video = document.getElementById(id);
    video.poster = "thumbnails/0.jpg";
    video.src = "media.fs";
}
