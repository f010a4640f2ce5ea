/* Placeholder for the uploader client script (dalrivex.uploader.installationprogress.js): the client program is not part of this library. */
