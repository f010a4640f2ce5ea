/* Placeholder for the uploader client script (dalrivex.uploader.amazons3.js): the client program is not part of this library. */
