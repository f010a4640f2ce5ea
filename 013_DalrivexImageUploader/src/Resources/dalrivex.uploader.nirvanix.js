/* Placeholder for the uploader client script (dalrivex.uploader.nirvanix.js): the client program is not part of this library. */
